/*
 * Wraps an object built by reflection from an external assembly, so game code can drive its
 * handlers and reach its fields without a compile-time reference. The constructor resolves the
 * type named dll + "." + typeName and creates it with a parameterless constructor. It then caches
 * method and field handles by fixed names. Each property forwards to the loaded object when there
 * is one, and to the wrapper's own backing field otherwise. DllInfoDic is the key-value store
 * shared through info, and reading a float from it consumes the value. CharaCallBase adds the
 * bound character and the death, attack and hit hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using S.Serialize;
using S.Net;

public class DllInfoDic
{
    public Dictionary<string, float> floatDic = new Dictionary<string, float>();
    public Dictionary<string, object> objDic = new Dictionary<string, object>();
    public float GetFloat(string key)
    {
        float numValue = 0;
        // Reading consumes the value. After SetFloat("x", 5) the first GetFloat("x") returns 5 and
        // later reads return 0. A missing key returns 0 and is not added.
        if (floatDic.TryGetValue(key, out numValue))
        {
            floatDic[key] = 0;
        }
        return numValue;
    }

    public void SetFloat(string key, float value)
    {
        floatDic[key] = value;
    }

    public T Get<T>(string key)
    {
        // A missing key throws KeyNotFoundException, and a stored object of another type throws
        // InvalidCastException.
        return (T)objDic[key];
    }
    public void Set(string key,object obj)
    {
        objDic[key] = obj;
    }
}

public class DllCallBase : NetWorkBase
{
    /// <summary>
    /// Null when no type was loaded, so every property falls back to the local backing fields.
    /// </summary>
    public object constructorObj { get; set; }

    protected Type constructorType;

    /// <summary>
    /// These look up fields named _info, netWorkID, _name and _tag on the loaded type. The
    /// protected fields of this class carry the same names, so a loaded type derived from
    /// DllCallBase provides them.
    /// </summary>
    protected FieldInfo infoField;
    private FieldInfo netIDField;
    protected FieldInfo nameField;
    protected FieldInfo tagField;

    protected DllInfoDic _info = new DllInfoDic();
    protected string _name = string.Empty;
    protected string _tag = string.Empty;

    private MethodInfo onUpdateMethodInfo;
    protected MethodInfo onStartMethodInfo;
    protected MethodInfo onEndMethodInfo;

    public DllInfoDic info
    {
        get
        {
            if (constructorObj != null)
            {
                return (DllInfoDic)infoField.GetValue(constructorObj);
            }
            return _info;
        }
        set
        {
            if (constructorObj != null)
            {
                infoField.SetValue(constructorObj, value);
            }
            else _info = value;
        }
    }
    public int netID
    {
        get
        {
            if (constructorObj != null)
            {
                return (int)netIDField.GetValue(constructorObj);
            }
            return netWorkID;
        }
        set
        {
            if (constructorObj != null)
            {
                netIDField.SetValue(constructorObj, value);
            }
            else netWorkID = value;
        }
    }
    public string name
    {
        get
        {
            if (constructorObj != null)
            {
                return (string)nameField.GetValue(constructorObj);
            }
            return _name;
        }
        set
        {
            if (constructorObj != null)
            {
                nameField.SetValue(constructorObj, value);
            }
            else _name = value;
        }
    }
    public string tag
    {
        get
        {
            if (constructorObj != null)
            {
                return (string)tagField.GetValue(constructorObj);
            }
            return _tag;
        }
        set
        {
            if (constructorObj != null)
            {
                tagField.SetValue(constructorObj, value);
            }
            else _tag = value;
        }
    }

    /// <summary>
    /// Handlers may be public, private, static or instance. Field lookups leave out statics.
    /// </summary>
    public static BindingFlags bindingFlags { get { return BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance; } }
    public static BindingFlags fieldBindingFlags { get { return BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic; } }

    public DllCallBase()
    {
    }

    public DllCallBase(string dll, string typeName)
    {
        // For dll "Skills" and typeName "Fire" the lookup is "Skills.Fire". If nothing is found,
        // constructorObj stays null.
        Type dllType = SerializeHelp.GetAssemblyType(dll, dll + "." + typeName);
        if (dllType != null)
        {
            // GetConstructor with an empty type array finds only a public parameterless
            // constructor.
            var constructorInfo = dllType.GetConstructor(new Type[0]);
            constructorObj = constructorInfo.Invoke(new object[0]);
            constructorType = constructorObj.GetType();
            onUpdateMethodInfo = constructorType.GetMethod("OnUpdate", bindingFlags);
            onStartMethodInfo = constructorType.GetMethod("OnStart", bindingFlags);
            onEndMethodInfo = constructorType.GetMethod("OnEnd", bindingFlags);
            tagField = constructorType.GetField("_tag", fieldBindingFlags);
            nameField = constructorType.GetField("_name", fieldBindingFlags);
            infoField = constructorType.GetField("_info", fieldBindingFlags);
            netIDField = constructorType.GetField("netWorkID", fieldBindingFlags);
            // Assigned after nameField is cached, so the name is written into the loaded object's
            // _name.
            name = typeName;
        }
    }

    /// <summary>
    /// The Call methods below invoke the loaded object's methods through the cached MethodInfo, not
    /// these virtual members.
    /// </summary>
    protected virtual void OnUpdate()
    { }
    protected virtual void OnStart()
    { }
    protected virtual void OnEnd()
    { }
    /// <summary>
    /// Each Call method does nothing when the handler was not found. An exception thrown inside a
    /// handler reaches the caller wrapped in TargetInvocationException.
    /// </summary>
    public void CallStart()
    {
        if (onStartMethodInfo != null)
            onStartMethodInfo.Invoke(constructorObj, null);
    }
    public void CallEnd()
    {
        if (onEndMethodInfo != null)
            onEndMethodInfo.Invoke(constructorObj, null);
    }
    public void CallUpdate()
    {
        if (onUpdateMethodInfo != null)
            onUpdateMethodInfo.Invoke(constructorObj, new object[0]);
    }
}

public class CharaCallBase : DllCallBase
{
    protected FieldInfo charaField;
    protected CharaCtl _chara;

    private MethodInfo onDeathEventMethodInfo;
    private MethodInfo onAtkEventMethodInfo;
    private MethodInfo onAtkEndEventMethodInfo;
    private MethodInfo onHitEventMethodInfo;
    private MethodInfo onHitEndEventMethodInfo;

    public CharaCtl chara
    {
        get
        {
            if (constructorObj != null)
            {
                return (CharaCtl)charaField.GetValue(constructorObj);
            }
            return _chara;
        }
        set
        {
            if (constructorObj != null)
            {
                charaField.SetValue(constructorObj, value);
            }
            else _chara = value;
        }
    }

    public CharaCallBase()
    {
    }

    public CharaCallBase(CharaCtl charaCtl, string dll, string typeName) : base(dll, typeName)
    {
        // constructorType is null when loading failed. In that case no hooks are cached and
        // charaCtl is not stored, so chara returns the unset _chara.
        if (constructorType != null)
        {
            onDeathEventMethodInfo = constructorType.GetMethod("OnDeathEvent", bindingFlags);
            onAtkEventMethodInfo = constructorType.GetMethod("OnAtkEvent", bindingFlags);
            onAtkEndEventMethodInfo = constructorType.GetMethod("OnAtkEndEvent", bindingFlags);
            onHitEventMethodInfo = constructorType.GetMethod("OnHitEvent", bindingFlags);
            onHitEndEventMethodInfo = constructorType.GetMethod("OnHitEndEvent", bindingFlags);
            charaField = constructorType.GetField("_chara", fieldBindingFlags);
            chara = charaCtl;
        }
    }

    protected virtual void OnDeathEvent(EventInfo eventInfo)
    { }
    protected virtual void OnAtkEvent(EventInfo eventInfo)
    { }
    protected virtual void OnAtkEndEvent(EventInfo eventInfo)
    { }
    protected virtual void OnHitEvent(EventInfo eventInfo)
    { }
    protected virtual void OnHitEndEvent(EventInfo eventInfo)
    { }

    /// <summary>
    /// Each event handler is invoked with the EventInfo as its only argument, so it must take
    /// exactly one compatible parameter.
    /// </summary>
    public void CallDeathEvent(EventInfo eventInfo)
    {
        if (onDeathEventMethodInfo != null)
            onDeathEventMethodInfo.Invoke(constructorObj, new object[1] { eventInfo });
    }
    public void CallAtkEvent(EventInfo eventInfo)
    {
        if (onAtkEventMethodInfo != null)
            onAtkEventMethodInfo.Invoke(constructorObj, new object[1] { eventInfo });
    }
    public void CallAtkEndEvent(EventInfo eventInfo)
    {
        if (onAtkEndEventMethodInfo != null)
            onAtkEndEventMethodInfo.Invoke(constructorObj, new object[1] { eventInfo });
    }
    public void CallHitEvent(EventInfo eventInfo)
    {
        if (onHitEventMethodInfo != null)
            onHitEventMethodInfo.Invoke(constructorObj, new object[1] { eventInfo });
    }
    public void CallHitEndEvent(EventInfo eventInfo)
    {
        if (onHitEndEventMethodInfo != null)
            onHitEndEventMethodInfo.Invoke(constructorObj, new object[1] { eventInfo });
    }
}
