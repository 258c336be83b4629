/*
 * The frame-level message types and the receivers the communicators hand packages to.
 */
using System.Net.Sockets;
using UnityEngine;

namespace S.Net
{
    /// <summary>
    /// 帧消息类型: senders write PublicObjectMsg as 2, BufferMsgBase as 3 and BufferMsgData as 5.
    /// </summary>
    public enum EUM : int
    {
        PublicObjectMsg = 2,
        BufferMsgBase,
        BufferMsgDataUnSafe,
        BufferMsgData,
        BufferMsgStart,
        BufferMsgStartRecal,
        BufferMsgDataRecal,
        BufferMsgEnd,
        BufferMsgEndRecal
    }

    //通信组件基类
    public class ClassBase : MonoBehaviour
    {
    }

    /// <summary>
    /// Tcp数据接收接口 (called on the main loop)
    /// </summary>
    public interface TcpPackInterFace
    {
        void GetTcpPackage(MsgPack pack, Socket client, IPInfo ipInfo);
    }

    /// <summary>
    /// Udp数据接收接口 (called on the main loop)
    /// </summary>
    public interface UdpPackInterFace
    {
        void GetUdpPackage(MsgPack pack, IPInfo ipInfo);
    }

    /// <summary>
    /// 连接/断开事件
    /// </summary>
    public delegate void ClientConnectEvent(IPInfo ipInfo);
}
