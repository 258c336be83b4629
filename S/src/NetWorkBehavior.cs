/*
 * The network-call layer. A [NetEvent] method is called through Invoke, InvokeNetMethod or
 * ClientInvokeNetMethod. Standalone, it runs at once with an ArgsInfo over the arguments. A server
 * sends the call to its clients (ServerSendAll) and then runs it; a client runs nothing itself:
 * ClientInvokeNetMethod sends the call to its server, and RunNetMethod runs the calls it receives.
 * A call travels as a PublicObjectMsg of NMI.NetCall: method key, netWorkID, then the arguments.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using S.Net;
using UnityEngine;

public delegate void NetMethod(ArgsInfo info);

[AttributeUsage(AttributeTargets.Method)]
public class NetEventAttribute : Attribute
{
}

/// <summary>
/// The arguments of a call: Next reads them in order, Get by position.
/// </summary>
public class ArgsInfo
{
    List<object> args;
    int index = 0;

    public ArgsInfo(IEnumerable<object> args)
    {
        this.args = new List<object>(args);
    }

    public T Next<T>()
    {
        return Get<T>(index++);
    }

    public T Get<T>(int index)
    {
        return (T)args[index];
    }
}

public static class NetWorkIDManager
{
    static int lastID = 0;
    public static Dictionary<int, object> objList = new Dictionary<int, object>();

    /// <summary>
    /// A fresh ID on every read.
    /// </summary>
    public static int GetNewID
    {
        get { return ++lastID; }
    }

    public static void SetIDObject(int id, object obj)
    {
        objList[id] = obj;
        if (obj is NetWorkBehavior) ((NetWorkBehavior)obj).netWorkID = id;
        else if (obj is NetWorkBase) ((NetWorkBase)obj).netWorkID = id;
    }

    /// <summary>
    /// Takes id out of the table if it still holds obj.
    /// </summary>
    public static void RemoveIDObject(int id, object obj)
    {
        object held;
        if (objList.TryGetValue(id, out held) && held == obj)
            objList.Remove(id);
    }
}

public class NetWorkBehavior : MonoBehaviour
{
    /// <summary>
    /// [NetEvent] methods by declaring type and name.
    /// </summary>
    static Dictionary<string, MethodInfo> methodDic = new Dictionary<string, MethodInfo>();

    public int netWorkID;

    public static bool isServer { get { return GameManager.isServer; } }
    public static bool isStandaloneMode { get { return GameManager.isStandaloneMode; } }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
        NetWorkIDManager.RemoveIDObject(netWorkID, this);
    }

    static string Key(MethodInfo m)
    {
        return m.DeclaringType.FullName + "." + m.Name;
    }

    /// <summary>
    /// Finds the [NetEvent] methods of S and of the loaded S.Item and S.Skill.
    /// </summary>
    public static void LoadAssembly()
    {
        var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        foreach (var ass in AppDomain.CurrentDomain.GetAssemblies())
        {
            var name = ass.GetName().Name;
            if (ass != typeof(NetWorkBehavior).Assembly && name != "S.Item" && name != "S.Skill")
                continue;
            foreach (var type in ass.GetTypes())
                foreach (var m in type.GetMethods(flags))
                    if (m.IsDefined(typeof(NetEventAttribute), false))
                        methodDic[Key(m)] = m;
        }
    }

    public void Invoke(NetMethod method, params object[] args)
    {
        Send(method, netWorkID, args, false);
    }

    public static void InvokeNetMethod(NetMethod method, params object[] args)
    {
        Send(method, 0, args, false);
    }

    public static void ClientInvokeNetMethod(NetMethod method, params object[] args)
    {
        Send(method, 0, args, true);
    }

    internal static void Send(NetMethod method, int id, object[] args, bool toServer)
    {
        if (GameManager.isClient)
        {
            if (toServer)
                GameManager.instance.client.TcpSend(ToMsg(Key(method.Method), id, args));
            return;
        }
        if (GameManager.isServer)
            GameManager.instance.server.ServerSendAll(ToMsg(Key(method.Method), id, args));
        method(new ArgsInfo(args));
    }

    static PublicObjectMsg ToMsg(string key, int id, object[] args)
    {
        var msg = new PublicObjectMsg((int)NMI.NetCall, key, id);
        msg.invokeObjList.AddRange(args);
        return msg;
    }

    /// <summary>
    /// Runs a received call; a server also sends it on to its clients.
    /// </summary>
    public static void RunNetMethod(PublicObjectMsg msg)
    {
        var m = methodDic[(string)msg[0]];
        if (GameManager.isServer)
            GameManager.instance.server.ServerSendAll(msg);
        var target = m.IsStatic ? null : NetWorkIDManager.objList[(int)msg[1]];
        m.Invoke(target, new object[] { new ArgsInfo(msg.invokeObjList.GetRange(2, msg.invokeObjList.Count - 2)) });
    }
}
