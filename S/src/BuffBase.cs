/*
 * Extends the reflection wrapper with a level-change callback and a link back to the owning
 * BuffCtl. The constructor looks up OnChangeLevel and _buffCtl on constructorType, and buffCtl
 * reads or writes that field on constructorObj when present, otherwise its own backing field.
 */
using System.Reflection;

//BUFF基类
public class BuffBase : CharaCallBase{

    protected MethodInfo onChangeLevelMethodInfo;

    protected FieldInfo buffCtlField;
    //UNITY专用接口，外部不可调用
    protected BuffCtl _buffCtl;

    //构造函数，请勿使用
    public BuffBase() { }

    //构造函数，请勿使用
    public BuffBase(CharaCtl charaCtl,string dll,string typeName) : base(charaCtl, dll,typeName) {
        if(constructorType != null) {
            buffCtlField = constructorType.GetField("_buffCtl",fieldBindingFlags);
            onChangeLevelMethodInfo = constructorType.GetMethod("OnChangeLevel", bindingFlags);
        }
    }

    //Override当当前Buff的等级被改变的时候
    protected virtual void OnChangeLevel() { }

    public void CallChangeLevel() {
        // Does nothing unless the method was found and constructorObj exists.
        if(onChangeLevelMethodInfo != null && constructorObj != null)
            onChangeLevelMethodInfo.Invoke(constructorObj, null);
    }

    //需要赋的BuffCtl类
    public BuffCtl buffCtl {
        get {
            if(constructorObj == null) {
                return _buffCtl;
            } else {
                return (BuffCtl)buffCtlField.GetValue(constructorObj);
            }
        }
        set {
            if (constructorObj == null) {
                _buffCtl = value;
            } else {
                buffCtlField.SetValue(constructorObj, value);
            }
        }
    }
}
