/*
 * Forwards item events by reflection to the object in constructorObj, whose type constructorType
 * comes from the base class. The constructor looks up each hook method and the _gold, _autoPickUp
 * and _defsList fields once, and each Call method invokes its hook only when that lookup
 * succeeded. The gold, autoPickUp and defsList properties use the object's fields when one exists
 * and local backing fields otherwise. GetItemBase builds a fresh instance per call, while
 * GetPublicItemBase shares one instance per key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
public class ItemBase : DllCallBase
{
    /// <summary>
    /// Reflection handles filled by the constructor; any one stays null when the type lacks a
    /// member of that name.
    /// </summary>
    protected FieldInfo goldField;
    protected int _gold;
    protected FieldInfo autoPickUpField;
    protected bool _autoPickUp;

    protected MethodInfo onUseMethodInfo;
    protected MethodInfo onPickUpMethodInfo;
    protected MethodInfo onDescriptionMethodInfo;
    protected MethodInfo onWearMethodInfo;
    protected MethodInfo onRemoveMethodInfo;
    protected MethodInfo onHitEndMethodInfo;
    protected MethodInfo onAtkMethodInfo;
    protected MethodInfo onAtkEndMethodInfo;
    protected MethodInfo beforeAtkMethodInfo;
    protected MethodInfo onBindMethodInfo;
    protected MethodInfo onBindCharaMethodInfo;
    protected FieldInfo defsListField;

    public List<DescriptionTagInfo> _defsList= new List<DescriptionTagInfo>();

    /// <summary>
    /// No lookups happen here, so every handle stays null: each Call method does nothing,
    /// CallPickUp returns false and CallDescription returns an empty string.
    /// </summary>
    public ItemBase() { }

    public ItemBase(string dll,string typeName)
        : base(dll,typeName)
    {
        if(constructorType!=null)
        {
            autoPickUpField = constructorType.GetField("_autoPickUp", fieldBindingFlags);
            goldField = constructorType.GetField("_gold", fieldBindingFlags);
            defsListField= constructorType.GetField("_defsList", fieldBindingFlags);
            onUseMethodInfo = constructorType.GetMethod("OnUse", bindingFlags);
            onPickUpMethodInfo = constructorType.GetMethod("OnPickUp", bindingFlags);
            onDescriptionMethodInfo = constructorType.GetMethod("OnDescription", bindingFlags);
            onWearMethodInfo = constructorType.GetMethod("OnWear",bindingFlags);
            onRemoveMethodInfo = constructorType.GetMethod("OnRemove",bindingFlags);
            onAtkEndMethodInfo = constructorType.GetMethod("OnAtkEnd", bindingFlags);
            onHitEndMethodInfo = constructorType.GetMethod("OnHitEnd", bindingFlags);
            onBindMethodInfo = constructorType.GetMethod("OnBind", bindingFlags);
            onBindCharaMethodInfo = constructorType.GetMethod("OnBindChara", bindingFlags);
            onAtkMethodInfo = constructorType.GetMethod("OnAtk", bindingFlags);
            beforeAtkMethodInfo = constructorType.GetMethod("BeforeAtk", bindingFlags);
        }
    }

    /// <summary>
    /// Cache for GetPublicItemBase; nothing in this class removes entries, so a key keeps the same
    /// instance once added.
    /// </summary>
    public static Dictionary<string, ItemBase> itemBaseDic = new Dictionary<string, ItemBase>();
    /// <summary>
    /// A new instance on every call, so its gold, flags and tag list belong to the caller alone; an
    /// empty key gives null before any loading.
    /// </summary>
    public static ItemBase GetItemBase(string key)
    {
        if (key == string.Empty)
        {
            return null;
        }
        ItemBase itemBase = new ItemBase("S.Item", key);
        itemBase.CallStart();
        return itemBase;
    }

    /// <summary>
    /// The first call for a key builds, starts and stores an instance, and later calls return that
    /// same object, so a change to its gold or tags is seen by every caller.
    /// </summary>
    public static ItemBase GetPublicItemBase(string key)
    {
        if (key == string.Empty)
        {
            return null;
        }
        ItemBase itemBase = null;
        if (!itemBaseDic.TryGetValue(key, out itemBase))
        {
            itemBase = new ItemBase("S.Item", key);
            itemBase.CallStart();
            itemBaseDic.Add(key, itemBase);
        }
        return itemBase;
    }


    /// <summary>
    /// With an object present, reads and writes go to its _gold field and the local _gold is
    /// ignored; defsList and autoPickUp follow the same rule.
    /// </summary>
    public int gold
    {
        get
        {
            if (constructorObj == null)
            {
                return _gold;
            }
            return (int)goldField.GetValue(constructorObj);
        }
        set
        {
            if (constructorObj == null)
            {
                _gold = value;
            }
            else goldField.SetValue(constructorObj,value);
        }
    }

    public bool autoPickUp
    {
        get
        {
            if (constructorObj == null)
            {
                return _autoPickUp;
            }
            return (bool)autoPickUpField.GetValue(constructorObj);
        }
        set
        {
            if (constructorObj == null)
            {
                _autoPickUp = value;
            }
            else autoPickUpField.SetValue(constructorObj,value);
        }
    }

    /// <summary>
    /// Empty default hooks whose names match the reflection lookups, so methods with these names on
    /// the loaded type receive the Call methods' arguments.
    /// </summary>
    protected virtual void BeforeAtk(EventInfo eventInfo) { }
    protected virtual void OnAtkEnd(EventInfo eventInfo) { }
    protected virtual void OnAtk(EventInfo eventInfo) { }
    protected virtual void OnHitEnd(EventInfo eventInfo) { }
    protected virtual void OnUse(EventInfo eventInfo) { }
    protected virtual void OnBind(ItemCtl itemCtl) { }
    protected virtual void OnBindChara(CharaCtl charaCtl) { }
    protected virtual void OnWear(EventInfo eventInfo) { }
    protected virtual void OnRemove(EventInfo eventInfo) { }
    /// <summary>
    /// Allows pickup by default, but CallPickUp returns false when no OnPickUp was found.
    /// </summary>
    protected virtual bool OnPickUp(EventInfo eventInfo) { return true; }
    /// <summary>
    /// Looks up the Item_Des section of the language pack under this object's runtime type name and
    /// fills in its tags; a missing pack, section or entry gives an empty string.
    /// </summary>
    protected virtual string OnDescription(CharaCtl charaCtl)
    {
        GameManager.LGPackContentInfo lGPackInfo;
        GameManager.LGPackContentKVInfo lGPackContentKVInfo;
        if (GameManager.languagePack != null && GameManager.languagePack.contentInfoDic.TryGetValue("Item_Des", out lGPackInfo) 
            && lGPackInfo.kvInfoDic.TryGetValue(GetType().Name, out lGPackContentKVInfo))
        {
            return ReplaceDescriptionTag(lGPackContentKVInfo.value);
        }
        return string.Empty;
    }

    public List<DescriptionTagInfo> defsList
    {
        get
        {
            if (constructorObj == null)
            {
                return _defsList;
            }
            return (List<DescriptionTagInfo>)defsListField.GetValue(constructorObj);
        }
        set
        {
            if (constructorObj == null)
            {
                _defsList=value;
            }
            else defsListField.SetValue(constructorObj,value);
        }
    }

    public string CallDescription(CharaCtl charaCtl)
    {
        string result=string.Empty;
        if (onDescriptionMethodInfo != null)
        {
            result = (string)onDescriptionMethodInfo.Invoke(constructorObj,new object[] {charaCtl});
        }
        return result;
    }

    /// <summary>
    /// Replaces tags in list order on the running result, so text inserted by an earlier pair can
    /// be matched by a later tag; the pair ("{dmg}", "10") turns "Deals {dmg}" into "Deals 10".
    /// </summary>
    public string ReplaceDescriptionTag(string description)
    {
        string result = description;
        foreach (DescriptionTagInfo descriptionTagInfo in defsList)
        {
            result = result.Replace(descriptionTagInfo.tag, descriptionTagInfo.value);
        }
        return result;
    }

    /// <summary>
    /// Each Call method wraps its argument in a one-element array for the hook on constructorObj
    /// and does nothing when the hook was not found; an exception in the hook comes out of Invoke
    /// as a TargetInvocationException.
    /// </summary>
    public void CallBind(ItemCtl itemCtl)
    {
        if (onBindMethodInfo != null)
        {
            onBindMethodInfo.Invoke(constructorObj, new object[] {itemCtl});
        }
    }

    public void CallBindChara(CharaCtl charaCtl)
    {
        if (onBindCharaMethodInfo != null)
        {
            onBindCharaMethodInfo.Invoke(constructorObj, new object[] { charaCtl });
        }
    }

    public void CallWear(EventInfo eventInfo)
    {
        if (onWearMethodInfo != null)
        {
            onWearMethodInfo.Invoke(constructorObj, new object[] { eventInfo });
        }
    }

    public void CallRemove(EventInfo eventInfo)
    {
        if (onRemoveMethodInfo != null)
        {
            onRemoveMethodInfo.Invoke(constructorObj, new object[] { eventInfo });
        }
    }

    public void CallAtkEnd(EventInfo eventInfo)
    {
        if (onAtkEndMethodInfo != null)
        {
            onAtkEndMethodInfo.Invoke(constructorObj, new object[] { eventInfo });
        }
    }

    public void CallBeforeAtk(EventInfo eventInfo)
    {
        if (beforeAtkMethodInfo != null)
        {
            beforeAtkMethodInfo.Invoke(constructorObj, new object[] { eventInfo });
        }
    }

    public void CallOnAtk(EventInfo eventInfo)
    {
        if (onAtkMethodInfo != null)
        {
            onAtkMethodInfo.Invoke(constructorObj, new object[] { eventInfo });
        }
    }

    public void CallHitEnd(EventInfo eventInfo)
    {
        if (onHitEndMethodInfo != null)
        {
            onHitEndMethodInfo.Invoke(constructorObj, new object[] { eventInfo });
        }
    }

    public void CallUse(EventInfo eventInfo)
    {
        if (onUseMethodInfo != null)
        {
            onUseMethodInfo.Invoke(constructorObj, new object[] { eventInfo});
        }
    }

    public bool CallPickUp(EventInfo eventInfo)
    {
        if (onPickUpMethodInfo != null)
        {
            return (bool)onPickUpMethodInfo.Invoke(constructorObj, new object[] { eventInfo });
           
        }
        return false;
    }
}
