/*
 * Applies one named stat bonus to a character's info object through reflection. The constructor
 * resolves the field or property named by attribute once and caches its accessors. AddValue then
 * adds value to the current number and RemoveValue subtracts the same value, so a Remove undoes a
 * matching Add. Properties go through their setters, so adding to CharaInfo.atkSpeed passes
 * through its correction formula.
 */
using System.Reflection;

/// <summary>
/// 装备属性
/// </summary>
public class EquipAttributeInfo
{
    /// <summary>
    /// 增减值
    /// </summary>
    public float value;

    /// <summary>
    /// 属性
    /// </summary>
    public string attribute;

    CharaCtl charaCtl;

    MemberTypes type;
    FieldInfo field;
    MethodInfo getMed;
    MethodInfo setMed;

    public EquipAttributeInfo(CharaCtl charaCtl, string attribute, float value)
    {
        this.charaCtl = charaCtl;
        this.value = value;
        this.attribute = attribute;

        // GetMember can return several members; the loop keeps the first field or property and
        // ignores methods and other kinds.
        var members = charaCtl.info.GetType().GetMember(attribute, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.SetField);

        foreach (var member in members)
        {
            if (member.MemberType == MemberTypes.Field || 
                member.MemberType == MemberTypes.Property)
            {   
                type = member.MemberType;

                if (member.MemberType == MemberTypes.Property)
                {
                    var pro = member as PropertyInfo;
                    getMed = pro.GetGetMethod();
                    setMed = pro.GetSetMethod();
                }
                else
                {
                    field = member as FieldInfo;
                }

                break;
            }
        }
    }

    /// <summary>
    /// 增加属性
    /// </summary>
    public void AddValue()
    {
        if (type == MemberTypes.Property)
        {
            // The boxed result is unboxed as float, so the member must be exactly float; an int
            // member throws InvalidCastException.
            float fValue = (float)getMed.Invoke(charaCtl.info, null);
            setMed.Invoke(charaCtl.info, new object[] { fValue + value });
        }
        else
        {
            float fValue = (float)field.GetValue(charaCtl.info);
            field.SetValue(charaCtl.info, fValue + value);
        }
    }

    /// <summary>
    /// 移除属性
    /// </summary>
    public void RemoveValue()
    {
        if (type == MemberTypes.Property)
        {
            float fValue = (float)getMed.Invoke(charaCtl.info, null); ;
            setMed.Invoke(charaCtl.info, new object[] { fValue - value });
        }
        else
        {
            float fValue = (float)field.GetValue(charaCtl.info);
            field.SetValue(charaCtl.info, fValue - value);
        }
    }
}
