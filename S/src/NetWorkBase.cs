using UnityEngine;

/// <summary>
/// The network-call base of plain (non-Unity) objects such as the DLL-loaded items, skills and AIs.
/// </summary>
public class NetWorkBase
{
    public int netWorkID;

    public void Invoke(NetMethod method, params object[] args)
    {
        NetWorkBehavior.Send(method, netWorkID, args, false);
    }

    public static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }
}
