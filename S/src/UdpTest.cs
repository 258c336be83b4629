/*
 * Exchanges test messages with a single peer through the UdpCommunicator on the same GameObject.
 * SendMsg sends a Say message made of myName and "Hello", and SendFile sends a 1048576-byte buffer
 * as a File message and times the round trip. Incoming packages arrive at GetUdpPackage, which
 * switches on the message ID, logs the payload and answers through UdpRecall. Each answer carries
 * the incoming pack's recallID, so the sender's EventInfo callback runs on the reply. Awake must
 * fetch the communicator before Start opens it with the local port and the peer's port.
 */
using S.Net;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Members are cast to int as the message ID and cast back on receipt, so both peers need the same
/// member order.
/// </summary>
public enum NMI
{
    Say,
    File,
    NetCall
}
public class UdpTest : MonoBehaviour, UdpPackInterFace
{
    private UdpCommunicator udpCommunicator;
    public string myName;
    public IPInfo otherClientIP;
    /// <summary>
    /// Static, so every instance shares it; SendFile resets and starts it, and the reply callback
    /// stops it.
    /// </summary>
    private static Stopwatch stopwatch = new Stopwatch();

    private byte[] bytes = new byte[1048576];

    private void Awake()
    {
        udpCommunicator = GetComponent<UdpCommunicator>();
    }

    private void Start()
    {
        udpCommunicator.UdpStart(udpCommunicator.port, otherClientIP.port, this);
    }

    public void SendMsg()
    {
        // Runs when the peer's answer arrives: parameter 0 is the reply pack, whose payload holds
        // the name at index 0 and the content at index 1.
        UdpSend(new EventInfo(new GeneralEvent((EventInfo e) => {
            var msg = e.GetInvokeParams<MsgPack>(0);
            var ipInfo = e.GetInvokeParams<System.Net.IPEndPoint>(1);
            var name = msg.obj.GetInvokeParams<string>(0);
            var content = msg.obj.GetInvokeParams<string>(1);
            Debug.Log(name + " Recall To :" + myName + " : " + content);
        })), NMI.Say, myName, "Hello");
    }

    public void SendFile()
    {
        stopwatch.Reset();
        stopwatch.Start();
        // The log converts milliseconds to seconds, so 1500 ms is logged as 1.5.
        UdpSend(new EventInfo(new GeneralEvent((EventInfo e) => {
            var msg = e.GetInvokeParams<MsgPack>(0);
            var ipInfo = e.GetInvokeParams<System.Net.IPEndPoint>(1);
            var name = msg.obj.GetInvokeParams<string>(0);
            var content = msg.obj.GetInvokeParams<byte[]>(1);
            Debug.Log(name + " Send File To :" + myName + " : " + content.Length);
            stopwatch.Stop();
            Msg.Log("发送一个2M的文件总耗时:"+ stopwatch.ElapsedMilliseconds*0.001f+"秒");
        })), NMI.File, myName, bytes);
    }

    public void UdpSend(EventInfo eventInfo, NMI nmi, params object[] objs)
    {
        udpCommunicator.UdpSend(new PublicObjectMsg((int)nmi, objs), otherClientIP, eventInfo);
    }

    public void UdpRecall(MsgPack pack, IPInfo ipInfo, NMI nmi, params object[] objs)
    {
        // Replies go straight to the sender's endpoint with its recallID, which is how the
        // sender's callback is matched.
        udpCommunicator.UdpSendTo(new PublicObjectMsg((int)nmi, objs), ipInfo.ipEndPoint, pack.recallID);
    }

    public void GetUdpPackage(MsgPack pack, IPInfo ipInfo)
    {
        var code = (NMI)pack.obj.msgID;
        switch (code)
        {
            case NMI.Say:
                var name = pack.obj.GetInvokeParams<string>(0);
                var content = pack.obj.GetInvokeParams<string>(1);
                Debug.Log(name + " Send To :" + myName + " : " + content);
                UdpRecall(pack, ipInfo, NMI.Say, myName, "You are welcome!");
                break;
            case NMI.File:
                name = pack.obj.GetInvokeParams<string>(0);
                var file = pack.obj.GetInvokeParams<byte[]>(1);
                Debug.Log(name + " Send File To :" + myName + " : " + file.Length);
                // Echoes the received bytes back under the Say ID, and SendFile's callback reads
                // index 1 as a byte array.
                UdpRecall(pack, ipInfo, NMI.Say, myName, file);
                break;
        }
    }
}
