using System.Net.Sockets;
using S.Net;
using UnityEngine;

public class PlayerInfo
{
    public string name;
    /// <summary>
    /// The player ID, also the player's key in playerDic.
    /// </summary>
    public int poolID;
    /// <summary>
    /// The endpoint the player is reached at.
    /// </summary>
    public IPInfo ipInfo;
}

/// <summary>
/// Holds the communicators and the players, sends to the players over UDP, and runs the network
/// calls its TCP communicators receive.
/// </summary>
public class NetSeniorSender : MonoBehaviour, TcpPackInterFace
{
    public UdpCommunicator udpCommunicator;
    public TcpCommunicator client, server;
    public DictionaryList<int, PlayerInfo> playerDic = new DictionaryList<int, PlayerInfo>();

    public void UdpSend(EventInfo eventInfo, NMI nmi, IPInfo ipInfo, params object[] objs)
    {
        udpCommunicator.UdpSend(new PublicObjectMsg((int)nmi, objs), ipInfo, eventInfo);
    }

    public void UdpSendAll(EventInfo eventInfo, NMI nmi, params object[] objs)
    {
        UdpSendAllExcept(eventInfo, null, nmi, objs);
    }

    public void UdpSendAllExcept(EventInfo eventInfo, PlayerInfo playerInfo, NMI nmi, params object[] objs)
    {
        foreach (var player in playerDic)
            if (player != playerInfo) UdpSend(eventInfo, nmi, player.ipInfo, objs);
    }

    public void UdpSendAllExceptSelf(EventInfo eventInfo, NMI nmi, params object[] objs)
    {
        UdpSendAllExcept(eventInfo, GameManager.self, nmi, objs);
    }

    public void GetTcpPackage(MsgPack pack, Socket client, IPInfo ipInfo)
    {
        if (pack.obj.msgID == (int)NMI.NetCall) NetWorkBehavior.RunNetMethod(pack.obj);
    }
}
