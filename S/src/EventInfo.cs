/*
 * Holds one event callback, either a GeneralEvent or a MixedEvent, with the arguments it reads.
 * Constructor arguments go into objList and stay for the object's life. Arguments passed to an
 * Invoke overload go into invokeObjList and are cleared right after the callback returns, so a
 * callback reads them through GetInvokeParams during that call. A child built from a parent copies
 * the parent's objList first, so the child's own arguments follow at higher indexes. A keyed local
 * store keeps per-event state between calls, and index lookups log and return null instead of
 * throwing when out of range.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 事件信息
/// </summary>
public class EventInfo
{
    //父子
    public EventInfo parent;

    //受影响的原始数据
    public GeneralEvent delegateEvent { get; set; }
    /// <summary>
    /// When both mixedEvent and delegateEvent are set, Invoke calls only mixedEvent and returns its
    /// result.
    /// </summary>
    public MixedEvent mixedEvent { get; set; }

    //本地变量
    private Dictionary<string, object> local = new Dictionary<string, object>();

    //参数
    public List<object> objList = new List<object>();

    //调用时发送的参数 （临时 仅用一次后清空）
    public List<object> invokeObjList = new List<object>();

    //标签
    public string tag = string.Empty;

    public EventInfo()
    {
    }

    public EventInfo(GeneralEvent delegateEvent, string tag)
    {
        this.delegateEvent = delegateEvent;
        this.tag = tag;
    }

    public EventInfo(GeneralEvent delegateEvent)
    {
        this.delegateEvent = delegateEvent;
        tag = string.Empty;
    }

    public EventInfo(GeneralEvent delegateEvent, string tag, params object[] objs)
    {
        this.delegateEvent = delegateEvent;
        objList.AddRange(objs);
        this.tag = tag;
    }

    /// <summary>
    /// The parent's objList is copied once, here, so later changes to the parent's list are not
    /// seen. Example: parent objList [a, b] plus objs [c] gives [a, b, c], so c is at index 2.
    /// </summary>
    public EventInfo(GeneralEvent delegateEvent, EventInfo eventInfo, string tag, params object[] objs)
    {
        parent = eventInfo;
        this.delegateEvent = delegateEvent;
        objList.AddRange(eventInfo.objList);
        objList.AddRange(objs);
        this.tag = tag;
    }

    public EventInfo(MixedEvent mixedEvent, string tag, params object[] objs)
    {
        this.mixedEvent = mixedEvent;
        objList.AddRange(objs);
        this.tag = tag;
    }

    public EventInfo(MixedEvent mixedEvent, params object[] objs)
    {
        this.mixedEvent = mixedEvent;
        objList.AddRange(objs);
        this.tag = string.Empty;
    }

    public EventInfo(MixedEvent mixedEvent, EventInfo eventInfo, string tag, params object[] objs)
    {
        parent = eventInfo;
        this.mixedEvent = mixedEvent;
        objList.AddRange(eventInfo.objList);
        objList.AddRange(objs);
        this.tag = tag;
    }

    /// <summary>
    /// 设置默认的本地变量
    /// </summary>
    public void SetDefaultLocal(string key, object obj)
    {
        // Only the first value for a key is kept, and a repeat call with the same key does
        // nothing; SetLocal is the overwriting variant.
        if (!local.ContainsKey(key))
            local.Add(key, obj);
    }

    public void SetDefaultLocal(string key, ReturnObj action)
    {
        // The factory runs only when the key is absent, so its cost is paid at most once per key.
        if (!local.ContainsKey(key))
            local.Add(key, action());
    }

    public T GetLocal<T>(string key)
    {
        // Throws if the key was never set or the stored value cannot be cast to T; no default is
        // supplied.
        return (T)local[key];
    }

    public void SetLocal(string key, object obj)
    {
        local[key] = obj;
    }
    /// <summary>
    /// 清除调用参数
    /// </summary>
    public void ClearInvokeParams()
    {
        invokeObjList.Clear();
    }
    public void Print(List<object> prtObjList)
    {
        string str = "全参数类型：\n";
        for (int i = 0; i < prtObjList.Count; i++)
        {
            // Null entries are skipped, so the printed indexes can have gaps.
            if (prtObjList[i] != null)
                str += i + " : " + prtObjList[i].GetType().Name + "\n";
        }
        Msg.Log(str);
    }


    /// <summary>
    /// 获取参数
    /// </summary>
    /// <param name="check">类型检察</param>
    public T GetParams<T>(int index = 0, bool check = true)
    {
        var value = FirstAtObject(index, objList);
        if (check)
        {
            System.Type valueType = null;
            if (value != null) valueType = value.GetType();
            System.Type nowType = typeof(T);
            // A null value passes the check, and an exact T or a subclass of T is accepted. On a
            // mismatch the types are logged with a dump of objList, and default(T) is returned.
            if (value != null && valueType != nowType && !valueType.IsSubclassOf(nowType))
            {
                Msg.Log("参数类型不统一(Parameter type is not uniform)\n" + valueType + " :" + nowType);
                Print(objList);
            }
            else
            {
                return (T)value;
            }
        }
        else
        {
            return (T)value;
        }
        return default(T);
    }

    public void SetParams(int index, object value, bool check = true)
    {

        var i = FirstAtIndex(index, objList);
        if (i != -1)
        {
            var oldValue = objList[i];
            // The type check runs only when both old and new values are non-null, so null can
            // replace any value and any value can replace null. An out-of-range index is logged by
            // FirstAtIndex and nothing is written.
            if (check && oldValue != null && value != null && oldValue.GetType() != value.GetType())
            {
                Msg.Log("参数类型不统一(Parameter type is not uniform)\n " + oldValue.GetType() + " :" + value.GetType());
                Print(objList);
                return;
            }
            objList[i] = value;
        }
    }


    /// <summary>
    /// 获取原始数据参数
    /// </summary>
    public object this[int index]
    {
        get
        {
            return FirstAtObject(index, objList);
        }
    }
    /// <summary>
    /// 临时调用参数
    /// </summary>
    public object GetInvokeParams(int index)
    {
        return FirstAtObject(index, invokeObjList);
    }
    /// <summary>
    /// 临时调用参数
    /// </summary>
    public T GetInvokeParams<T>(int index = 0, bool check = true)
    {
        var value = FirstAtObject(index, invokeObjList);

        if (check)
        {
            // Here only the exact type T passes, so a subclass instance fails the check and yields
            // default(T).
            if (value != null && value.GetType() != typeof(T))
            {
                Msg.Log("参数类型不统一\n" + value.GetType() + " :" + typeof(T));
                Print(invokeObjList);
            }
            else
            {
                return (T)value;
            }
        }
        else
        {
            return (T)value;
        }
        return default(T);
    }

    object FirstAtObject(int index, List<object> list)
    {
        if (index < 0)
        {
            Msg.Log("index 不能低于0");
            return null;
        }
        // Example: with 3 items, index 3 logs 3/2 and returns null.
        if (index > list.Count - 1)
        {
            Msg.Log("index 超出上限：" + index + "/" + (list.Count - 1));
            return null;
        }
        return list[index];
    }
    int FirstAtIndex(int index, List<object> list)
    {
        if (index < 0)
        {
            Msg.Log("index 不能低于0");
            return -1;
        }
        if (index > list.Count - 1)
        {
            Msg.Log("index 超出上限：" + index + "/" + (list.Count - 1));
            return -1;
        }
        return index;
    }
    object LastAtObject(int index, List<object> list)
    {
        if (index < 0)
        {
            Msg.Log("index 不能低于0");
            return null;
        }
        if (index > list.Count - 1)
        {
            Msg.Log("index 超出上限：" + index + "/" + (list.Count - 1));
            return null;
        }
        // Counts from the end: index 0 is the last item and index Count-1 is the first.
        return list[(list.Count - 1) - index];
    }

    public delegate object ReturnObj();

    /// <summary>
    /// 调用当前的事件
    /// </summary>
    public object Invoke()
    {
        // The mixed event's return value is handed back; the GeneralEvent path always returns
        // null.
        if (mixedEvent != null)
        {
            var v = mixedEvent(this);
            // Clearing after the call keeps this call's invocation arguments from leaking into the
            // next one.
            ClearInvokeParams();
            return v;
        }
        if (delegateEvent != null)
        {
            delegateEvent(this);
            ClearInvokeParams();
        }
        return null;
    }

    /// <summary>
    /// 调用事件 （添加一条带参数的调用）
    /// </summary>
    public object Invoke(params object[] other)
    {
        // Arguments are appended, so anything already in invokeObjList before this call is also
        // seen by the callback.
        invokeObjList.AddRange(other);
        return Invoke();
    }

    public object Invoke(List<object> list)
    {
        invokeObjList.AddRange(list);
        return Invoke();
    }

    /// <summary>
    /// 调用事件 （添加一条带参数的调用）
    /// </summary>
    public object Invoke(EventInfo e)
    {
        // Forwards the other event's current invocation arguments, not its objList.
        invokeObjList.AddRange(e.invokeObjList);
        return Invoke();
    }
}
