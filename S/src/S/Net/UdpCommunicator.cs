/*
 * Sends PublicObjectMsg objects over UDP as sessions keyed by a timestamp, so that a message
 * larger than one datagram can be cut into chunks and reassembled. On the safe path the sender
 * announces a BufferMsgStart, sends BufferMsgData chunks one at a time as each is acknowledged,
 * then sends BufferMsgEnd. The receiver tracks the session in recevieBufferMsgPackDic,
 * acknowledges every step and, on the end message, rebuilds the MsgPack and passes it to
 * NetDelegateEventManager and the UdpPackInterFace. Sender sessions stay in sendBufferMsgPackDic
 * until the end acknowledgement arrives, while a once-a-second coroutine resends, restarts or
 * fails silent sessions and drops stale receive sessions. UdpStart must run before any send, since
 * every path checks udpClient and startingState.
 */
using S.Net;
using S.Serialize;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace S.Net
{
public class UdpCommunicator : PoolBase
{
    /// <summary>
    /// 已发送字节总量
    /// </summary>
    public static long sendByteCount = 0;
    /// <summary>
    /// 显示调试日志？
    /// </summary>
    public static bool msgLog = false;
    /// <summary>
    /// 检测端口改变？
    /// </summary>
    public bool checkPort=false;
    /// <summary>
    /// UDP通信协议
    /// </summary>
    protected UdpClient udpClient;

    /// <summary>
    /// 当前通信端口
    /// </summary>
    public int port;

    /// <summary>
    /// Udp通信状态
    /// </summary>
    [System.NonSerializedAttribute]
    public bool startingState = false;

    /// <summary>
    /// Udp数据接收接口
    /// </summary>
    UdpPackInterFace udpPackInterFace;

    /// <summary>
    /// 超时检测协程
    /// </summary>
    Coroutine checkTimeOutSendCoroutine;

    /// <summary>
    /// UDP数据分包发送：已发送的分包字典
    /// </summary>
    public DictionaryList<long, BufferMsgPack> sendBufferMsgPackDic = new DictionaryList<long, BufferMsgPack>();
    /// <summary>
    /// UDP数据分包接收：已经接收的但未完全接收的数据字典
    /// </summary>
    public DictionaryList<long, BufferMsgPack> recevieBufferMsgPackDic = new DictionaryList<long, BufferMsgPack>();

    /// <summary>
    /// 白名单
    /// </summary>
    private List<string> whiteList = new List<string>();

    /// <summary>
    /// Send appends "255" to this prefix to form the broadcast address for sends without an
    /// endpoint; a prefix that does not yield a parsable address makes IPAddress.Parse throw inside
    /// Send.
    /// </summary>
    public string lanPrefix;//局域网ip前缀

    /// <summary>
    /// 清空白名单
    /// </summary>
    public void ClearWhiteList()
    {
        whiteList.Clear();
    }
    /// <summary>
    /// 添加白名单地址
    /// </summary>
    /// <param name="ip">Ip.</param>
    public void AddWhiteListIp(string ip)
    {
        // A non-empty white list makes UdpBeginReceive drop datagrams from every address not in
        // it; an empty list accepts all.
        whiteList.Add(ip);
    }

    /// <summary>
    /// UDP回包PORT数
    /// </summary>
    public static readonly int multiPortCount = 2;
    /// <summary>
    /// UPD接收异步IAsync接口返回
    /// </summary>
    IAsyncResult receiveAsyncResult;
    /// <summary>
    /// 关闭Udp
    /// </summary>
    public void Close()
    {
        // startingState is dropped before the socket closes, so receive and send callbacks that
        // still complete see it false and stop re-arming.
        if (receiveAsyncResult != null) receiveAsyncResult.AsyncWaitHandle.Close();
        if (checkTimeOutSendCoroutine != null) StopCoroutine(checkTimeOutSendCoroutine);
        startingState = false;
        if (udpClient != null)
        {
            udpClient.Close();
            lock (udpClient)
            {
     
                udpClient = null;
            }
        }
        if (msgLog)
        {
            Msg.Log("UDP 通信端口关闭:" + port);
        }
    }
    /// <summary>
    /// Unity destroy hook: the socket is closed before WillDestroy from PoolBase runs.
    /// </summary>
    void OnDestroy()
    {
        Close();
        WillDestroy();
    }

    /// <summary>
    /// 获取唯一有效端口
    /// </summary>
    /// <param name="port"></param>
    /// <returns></returns>
    static public void ToUniquePort(ref int port)
    {
        // Takes one snapshot of the active UDP listeners and increases port until no listener uses
        // it. For example, with listeners on 9000 and 9001, a port of 9000 comes back as 9002. A
        // port taken after the snapshot is not seen.
        IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
        IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveUdpListeners();
        while (true)
        {
            bool notUsed = true;
            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    notUsed = false;
                    break;
                }
            }
            if (notUsed)
            {
                break;
            }
            else
            {
                port++;
            }
        }
    }
    /// <summary>
    /// 加载本地的端口
    /// </summary>
    /// <param name="port"></param>
    /// <param name="receviePort"></param>
    /// <param name="udpPackInterFace"></param>
    public void UdpStart(int port, int receviePort, UdpPackInterFace udpPackInterFace = null)
    {
        // Ignored while a socket exists; only Close resets udpClient.
        if (udpClient != null)
            return;
        this.udpPackInterFace = udpPackInterFace;
        this.port = port;
        // Binding is tried on successive ports: if 9000 is in use or access is denied, 9001 is
        // tried, and so on, and port ends up holding the port actually bound. Other socket errors
        // propagate to the caller and leave the communicator stopped.
        int uniquePort = port;
        while (true)
        {
            try
            {
                udpClient = new UdpClient(new IPEndPoint(SocketHelp.bindAddress, uniquePort));
                udpClient.EnableBroadcast = true;
                break;
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.AddressAlreadyInUse || e.SocketErrorCode == SocketError.AccessDenied)
            {
                uniquePort++;
            }
          
            
        }
        this.port = uniquePort;
        NetEventControler.Check();
        WillStart();
        startingState = true;
        // The timeout coroutine and the first receive start only after startingState is true,
        // because both stop as soon as they see it false.
        checkTimeOutSendCoroutine = StartCoroutine(ThreadCheckTimeOutSend());
        //只要发现东西，就反射一下
        UdpBeginReceive();
        if (msgLog)
        {
            Msg.Log("UDP 绑定侦听端口:" + uniquePort);
        }

    }
    /// <summary>
    /// 接收消息的端口和发送端口相同
    /// </summary>
    /// <param name="port"></param>
    /// <param name="udpPackInterFace"></param>
    public void UdpStart(int port,  UdpPackInterFace udpPackInterFace = null)
    {
        UdpStart(port, port, udpPackInterFace);
    }
    /// <summary>
    /// 如果用户没有回应会话则予取消
    /// </summary>
    /// <returns></returns>
    IEnumerator ThreadCheckTimeOutSend()
    {

        // Unity coroutine that ticks once a second for as long as the socket is open.
        while (startingState && udpClient != null)
        {
            yield return new WaitForSeconds(1);
            if (!(startingState && udpClient != null))
                yield return false;
            // Receive sessions whose awaitTimer has not been refreshed for
            // BufferMsgPack.awaitTimeOut seconds are dropped; i is stepped back after RemoveAt so
            // that the entry shifted into slot i is not skipped.
            lock (recevieBufferMsgPackDic)
            {
                for (int i = 0; i < recevieBufferMsgPackDic.Count; i++)
                {
                    BufferMsgPack pack = recevieBufferMsgPackDic.At(i);
                    TimeSpan timeSpan = System.DateTime.Now - pack.awaitTimer;
                    if (timeSpan.TotalSeconds >= BufferMsgPack.awaitTimeOut)
                    {
                        recevieBufferMsgPackDic.RemoveAt(i);
                        i--;
                    }
                }
            }
            lock (sendBufferMsgPackDic)
            {
                try
                {
                   
                    for (int i = 0; i < sendBufferMsgPackDic.Count; i++)
                    {

                        BufferMsgPack pack = sendBufferMsgPackDic.At(i);
                        // Only sessions whose last datagram has finished sending are checked, so a
                        // send still in flight is not repeated here.
                        if (pack.WasSendEnd)
                        {
                            TimeSpan timeSpan = DateTime.Now - pack.awaitTimer;
                            // A session silent past the timeout is restarted as a new session when
                            // safe is set, or failed through DealFaildSend otherwise. A younger
                            // session re-sends whichever step it last sent, chosen by reSendType:
                            // a data chunk or a start/end control message.
                            if (timeSpan.TotalSeconds >= BufferMsgPack.awaitTimeOut)
                            {
                                //为发送成功的包进行重新发送 不安全传输消息则直接取消发送包
                                if (pack.safe)
                                {
                                    UdpSendTo(pack.obj, pack.endPoint, pack.recallID);
                                    sendBufferMsgPackDic.Remove(pack.timeStamp);
                                }
                                else
                                {
                                    DealFaildSend(pack.recallID, pack);
                                }
                                if (sendBufferMsgPackDic.Count == 0)
                                    break;
                            }
                            //数据没收到 继续发
                            else if (pack.reSendType == BufferMsgPack.ReSendType.Data)
                            {
                                UdpDataSend(pack.recallID, pack);
                            }
                            //开始/结束包发送不成功 继续发
                            else if (pack.reSendType == BufferMsgPack.ReSendType.Msg)
                            {
                                UdpMsgSend(pack.recallID, pack.msgEum, pack);
                            }
                        }
                       
                    }
                }
                catch
                {

                }
            }
        }
    }
  
    /// <summary>
    /// 开始接收数据
    /// </summary>
    void UdpBeginReceive()
    {
        if (udpClient == null || !startingState)
            return;

        // The callback runs on a socket thread; the finally block below re-arms the receive after
        // every datagram, including rejected or failed ones.
        receiveAsyncResult = udpClient.BeginReceive(delegate (IAsyncResult ReceiveCallBack) {
            //查看信息来自哪里
            if (udpClient != null && startingState)
            {
                //当前获取到的端点的信息也会被正确的挂载到这个端点上
                IPEndPoint innerEndPoint = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    byte[] buffer = udpClient.EndReceive(ReceiveCallBack, ref innerEndPoint);
                    if (whiteList.Count > 0 && !whiteList.Contains(innerEndPoint.Address.ToString()))
                        return;//不在白名单: finally 继续接收
                    if (msgLog)
                    {
                        Msg.Log("收到数据报："+buffer.Length);
                    }
                    // Datagrams shorter than 8 bytes are ignored. A longer one holds a single
                    // packet split with SplitAllBuffer(false), whose msgID selects between control
                    // messages and data chunks.
                    if (buffer.Length >= 8)
                    {
                        ByteBuffer bb = new ByteBuffer(buffer);
                        MsgPack pack = bb.SplitAllBuffer(false);

                        switch ((EUM)pack.msgID)
                        {
                            // Control messages carry the session timestamp inside a BufferMsgBase,
                            // whose own msgID names the step.
                            case EUM.BufferMsgBase:
                                BufferMsgBase bufferMsgBase = SerializeHelp.ReadObjectData<BufferMsgBase>(pack.data, SerializeHelp.FindType.Nomal);
                                switch ((EUM)bufferMsgBase.msgID)
                                {
                                    case EUM.BufferMsgStartRecal://发送端：开始包确认
                                    case EUM.BufferMsgDataRecal://发送端：数据包确认
                                    case EUM.BufferMsgEndRecal://发送端：结束包确认
                                        {
                                            //接收到 开始包回应 则开始发送缓冲数据
                                            //接收到 数据回应 则继续发送数据
                                            BufferMsgPack bmp = null;
                                            // Sender side: an acknowledgement for an unknown
                                            // timestamp is ignored. A known one refreshes
                                            // awaitTimer. A start or data acknowledgement then
                                            // sends the next chunk, or BufferMsgEnd when WasEnd
                                            // reports nothing left, and an end acknowledgement
                                            // closes the session by removing it.
                                            if (sendBufferMsgPackDic.TryGetValue(bufferMsgBase.timeStamp, out bmp))
                                            {
                                                bmp.awaitTimer = System.DateTime.Now;
                                                //确认开始包：开始发送数据
                                                if ((EUM)bufferMsgBase.msgID == EUM.BufferMsgStartRecal ||
                                                    (EUM)bufferMsgBase.msgID == EUM.BufferMsgDataRecal)//确认数据包：发送下一个数据
                                                {
                                                    if (bmp.WasEnd())//判断是否全部发送完毕
                                                    {
                                                        if (msgLog)
                                                        {
                                                            Msg.Log("没有缓存包 通知发送结束");
                                                        }
                                                        //通知接收端：已发送完毕
                                                        UdpMsgSend(pack.recallID, EUM.BufferMsgEnd, bmp);
                                                    }
                                                    else
                                                    {
                                                        if (msgLog)
                                                        {
                                                            Msg.Log("继续发送剩余的包:" + bmp.allBuffer.Count);
                                                        }
                                                        //发送下一个包
                                                        UdpDataSend(pack.recallID, bmp);
                                                    }

                                                }
                                                else if ((EUM)bufferMsgBase.msgID == EUM.BufferMsgEndRecal)//确保结束包对面接收到了
                                                {
                                                    lock (sendBufferMsgPackDic)
                                                    {
                                                        sendBufferMsgPackDic.Remove(bufferMsgBase.timeStamp);
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    case EUM.BufferMsgStart:
                                        {
                                            if (msgLog)
                                            {
                                                Msg.Log("发送者 新数据包开始 ：" + bufferMsgBase.timeStamp);
                                            }
                                            //接收端：新的数据缓冲包接入开始
                                            BufferMsgPack bmp = new BufferMsgPack(innerEndPoint, EUM.BufferMsgStart, bufferMsgBase.timeStamp);
                                            lock (recevieBufferMsgPackDic)
                                            {
                                                recevieBufferMsgPackDic[bufferMsgBase.timeStamp] = bmp;
                                            }
                                            //发送开始接收确认包
                                            UdpMsgSend(pack.recallID, EUM.BufferMsgStartRecal, bmp);
                                        }
                                        break;
                                    case EUM.BufferMsgEnd://发送者：告诉接收端已发送完毕
                                        {
                                            BufferMsgPack bmp = null;
                                            // An end for an unknown timestamp gets no
                                            // acknowledgement, so the sender keeps resending until
                                            // its timeout. A known one is acknowledged first; then
                                            // SplitPack rebuilds the message from the gathered
                                            // chunks and the session is removed.
                                            if (recevieBufferMsgPackDic.TryGetValue(bufferMsgBase.timeStamp, out bmp))
                                            {
                                                bmp.awaitTimer = System.DateTime.Now;
                                                //发送结束确认包
                                                UdpMsgSend(pack.recallID, EUM.BufferMsgEndRecal, bmp);
                                                //拆解数据缓冲包
                                                MsgPack splitMsgPack = bmp.SplitPack();
                                                if (msgLog)
                                                {
                                                    Msg.Log("开始解包 :" + (EUM)splitMsgPack.msgID+"本地端口："+port);
                                                }
                                                // The rebuilt packet reaches the UdpPackInterFace
                                                // only when CheckRecalEvent returns true; the
                                                // handler is queued through NetEventControler with
                                                // the sender's endpoint captured by the lambda.
                                                if (splitMsgPack != null && NetDelegateEventManager.CheckRecalEvent(splitMsgPack.recallID, poolID, new object[] { splitMsgPack, innerEndPoint }))
                                                {
                                                    if (udpPackInterFace != null)
                                                    {
                                                        NetEventControler.CreateEventInfo(new EventInfo(_e =>
                                                        {
                                                            udpPackInterFace.GetUdpPackage(_e.GetParams<MsgPack>(0, true), innerEndPoint.ToIPInfo());
                                                        }, string.Empty, new object[] { splitMsgPack }));
                                                    }

                                                }
                                                if (msgLog)
                                                {
                                                    Msg.Log("发送者 数据包发送完毕 ：" + bufferMsgBase.timeStamp);
                                                }
                                                lock (recevieBufferMsgPackDic)
                                                {
                                                    recevieBufferMsgPackDic.Remove(bufferMsgBase.timeStamp);
                                                }
                                            }
                                        }
                                        break;

                                }
                                break;
                            case EUM.BufferMsgData:
                                {
                                    //数据会话缓冲 
                                    //接收端：接收数据
                                    BufferMsgData bufferMsgData = SerializeHelp.ReadObjectData<BufferMsgData>(pack.data, SerializeHelp.FindType.Nomal);
                                    // A chunk is stored only for a session opened by a start
                                    // message; each stored chunk refreshes the timeout and is
                                    // acknowledged so the sender moves on to the next chunk.
                                    if (recevieBufferMsgPackDic.ContainsKey(bufferMsgData.timeStamp))
                                    {
                                        BufferMsgPack bmp = recevieBufferMsgPackDic[bufferMsgData.timeStamp];
                                        bmp.awaitTimer = System.DateTime.Now;
                                        bmp.AddBuffer(bufferMsgData.buffer);
                                        //发送：数据包接受确认
                                        UdpMsgSend(pack.recallID, EUM.BufferMsgDataRecal, bmp);
                                    }
                                }
                                break;
                            // Unsafe data messages are not handled by this switch.
                            case EUM.BufferMsgDataUnSafe:
                                break;

                        }
                    }

                }
                catch (SocketException)
                {
                    //EndReceive 已结束本次接收: finally 继续接收
                }
                finally
                {
                    if (udpClient != null && startingState)
                    {
                        //继续接收
                        UdpBeginReceive();
                    }
                }
            }
        }, null);
    }
    /// <summary>
    /// 向指定地址发送消息
    /// </summary>
    public void UdpSendTo(PublicObjectMsg obj, IPEndPoint endPoint, EventInfo eventInfo = null, bool safe = true)
    {
        if (udpClient == null || !startingState)
            return;
        // deCallID is -1 without an EventInfo; otherwise it is a new timestamp that travels inside
        // the message and keys the recall event registered after the send begins.
        long deCallID = -1;
        if (eventInfo != null)
            deCallID = SocketHelp.NewTimeStamp;
        UdpSendTo(obj, endPoint, deCallID, false, safe);
        if (eventInfo != null)
        {
            if (msgLog)
            {
                Msg.Log("端口:" + port.ToString() + "  创建了一个委托");
            }
            NetDelegateEventManager.DelegateEventBase deBase = NetDelegateEventManager.CreateRecalEvent(eventInfo, deCallID, poolID);
            // When the target is this host on this communicator's own port, the new recall event
            // is flagged selfActive.
            if (endPoint != null && (port == endPoint.Port) && SocketHelp.IsLocalIP(endPoint.Address))
            {
                deBase.selfActive = true;
            }
        }

    }
    /// <summary>
    /// 向指定地址发送消息
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="ipInfo"></param>
    public void UdpSend(PublicObjectMsg obj, IPInfo ipInfo, EventInfo eventInfo = null, bool safe = true)
    {
        UdpSendTo(obj, ipInfo.ipEndPoint, eventInfo, safe);
    }
    /// <summary>
    /// 向局域网广播消息
    /// </summary>
    public void UdpSend(PublicObjectMsg obj, EventInfo eventInfo = null, bool safe = true)
    {
        // A null endpoint makes Send broadcast on the LAN to multiPortCount consecutive ports.
        UdpSendTo(obj, null, eventInfo, safe);
    }

    /// <summary>
    /// 向指定地址发送消息不创建回调
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="ipInfo"></param>
    public void UdpSend(PublicObjectMsg obj, IPInfo ipInfo, long recallID, bool safe = true)
    {

        UdpSendTo(obj, ipInfo.ipEndPoint, recallID, true, safe);
    }

    /// <summary>
    /// 向指定地址发送消息不创建回调
    /// safe=true 则会对数据包 包头进行数据编码 供解包能区分当前数据包中的不同数据包 以区分缓冲会话
    ///  safe=false 则会直接将数据包内的消息按顺序从开始进行数据读取 这样可以处理粘包
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="endPoint"></param>
    public void UdpSendTo(PublicObjectMsg obj, IPEndPoint endPoint, long recallID, bool recall = false, bool safe = true)
    {
        if (udpClient == null || !startingState)
            return;
        // The whole message is encoded once and held in a new session keyed by
        // bufferMsgPack.timeStamp; obj and recallID are kept so that a timed-out or failed session
        // can be sent again.
        byte[] msgBuffer = SocketHelp.GetMsgByteArray(recallID, (int)EUM.PublicObjectMsg, obj);
        //会话缓冲
        BufferMsgPack bufferMsgPack = new BufferMsgPack(endPoint, msgBuffer);
        bufferMsgPack.obj = obj;
        bufferMsgPack.recallID = recallID;
        bufferMsgPack.safe = false;
        lock (sendBufferMsgPackDic)
        {
            sendBufferMsgPackDic[bufferMsgPack.timeStamp] = bufferMsgPack;
        }
        // With safe, the session opens with a BufferMsgStart and waits for acknowledgements;
        // otherwise the first chunk goes out at once, without the start handshake.
        if (safe)
        {
            UdpMsgSend(recallID, EUM.BufferMsgStart, bufferMsgPack);
        }
        else
        {
            UdpDataSend(recallID, bufferMsgPack);
        }
        // For a self-addressed send with recall set, the recall event already registered under
        // recallID has selfActive cleared.
        if (endPoint != null && port == endPoint.Port && SocketHelp.IsLocalIP(endPoint.Address) && recall)
        {
            //如果是自己给自己发包则立即确认
            NetDelegateEventManager.DelegateEventBase deBase = NetDelegateEventManager.FindDelegateEventBase(recallID);
            if (deBase != null) deBase.selfActive = false;
        }
    }

    /// <summary>
    /// 通知接收端 当前Msg传输的状态 
    /// EUM.BufferMsgEnd
    /// EUM.BufferMsgStart
    /// 开始数据发送或者已经全部接受完毕由 BufferMsgBase - bufferMsgBase.timeStamp 确认为唯一数据包
    /// </summary>
    /// <param name="recallID"></param>
    /// <param name="eum"></param>
    /// <param name="bmp"></param>
    private void UdpMsgSend(long recallID, EUM eum, BufferMsgPack bmp)
    {
        // Records the step and sets reSendType to Msg, so the timeout coroutine re-sends this same
        // control message if no acknowledgement refreshes the session.
        bmp.msgEum = eum;
        byte[] msgBuffer = SocketHelp.GetMsgByteArray(recallID, (int)EUM.BufferMsgBase, new BufferMsgBase(bmp.timeStamp, eum));
        bmp.reSendType = BufferMsgPack.ReSendType.Msg;
        Send(recallID, bmp, msgBuffer);
    }
    /// <summary>
    /// udp 数据包发送器
    /// </summary>
    /// <param name="bmp"></param>
    /// <param name="byteArray"></param>
    private void Send(long recallID, BufferMsgPack bmp, byte[] byteArray)
    {
        // SendBegin and SendEnd bracket each datagram; the timeout coroutine acts on a session
        // only once WasSendEnd reports the last send finished.
        bmp.SendBegin();
        try
        {
            //如果填入的是null端点则为局域网广播
            //为适配局域网的端口开放
            if (bmp.endPoint == null)
            {
                // A broadcast goes to the LAN broadcast address on port and port + 1, since
                // multiPortCount is 2; with port 7000 it reaches 7000 and 7001. Each completed
                // datagram adds its length to the static sendByteCount.
                for (int i = 0; i < multiPortCount; i++)
                {
                    int j = i;
                    udpClient.BeginSend(byteArray, byteArray.Length, new IPEndPoint(IPAddress.Parse(lanPrefix+"255"), port + j), callBack =>
                    {
                        int length = udpClient.EndSend(callBack);
                        bmp.SendEnd();
                        sendByteCount += length;
                    }, null);
                }
            }
            else
            {
                udpClient.Client.BeginSendTo(byteArray, 0, byteArray.Length, SocketFlags.None, bmp.endPoint, SendToCallback =>
                {
                    int length = udpClient.Client.EndSend(SendToCallback);
                    bmp.SendEnd();
                    sendByteCount += length;
                }, null);
            }
        }
        catch (Exception e)
        {
            // A send that fails to start ends the current session: a safe one is first sent again
            // as a new session, and then the old timestamp is removed.
            Msg.Log("发送UDP消息异常：\n" + e);
            bmp.SendEnd();
            if (bmp.safe)
            {
                UdpSendTo(bmp.obj, bmp.endPoint, bmp.recallID, false, true);
            }
            //数据发送失败那么就直接取消本次数据会话
            sendBufferMsgPackDic.Remove(bmp.timeStamp);
        }

    }

    /// <summary>
    /// 发送数据会话包 发送一个指定的连续的数据块
    /// </summary>
    /// <param name="recallID"></param>
    /// <param name="bmp"></param>
    private void UdpDataSend(long recallID, BufferMsgPack bmp)
    {
        // Asks the session for its next chunk with SocketHelp.bufferSize as the size; null means
        // no chunk is left, so the session is only marked send-ended and nothing goes out.
        List<byte> data = bmp.GetNextBuffer(SocketHelp.bufferSize);
        if (data == null)
        {
            bmp.SendEnd();
            return;
        }
        bmp.reSendType = BufferMsgPack.ReSendType.Data;
        byte[] buffer = SocketHelp.GetMsgByteArray(recallID, (int)EUM.BufferMsgData, new BufferMsgData(bmp.timeStamp, data));
        Send(recallID, bmp, buffer);
    }
    /// <summary>
    /// 处理UDP超时发送
    /// </summary>
    /// <param name="recallID"></param>
    /// <param name="bmp"></param>
    public void DealFaildSend(long recallID, BufferMsgPack bmp)
    {
        if (msgLog)
        {
            Msg.Log("发送的UDP消息超时或者发送出错次数过多已取消本次发送");
        }
        // A MsgPack holding a timeout RecallMsg is passed with the target endpoint to
        // CheckRecalEvent under recallID, so the caller's recall event sees the failure; the
        // session is then removed from sendBufferMsgPackDic.
        MsgPack mp = new MsgPack(recallID, new PublicObjectMsg(0, new object[] { new RecallMsg("发送超时！", "请检查网络是否通畅!") }));
        NetDelegateEventManager.CheckRecalEvent(recallID, poolID, new object[] {mp, bmp.endPoint });
        sendBufferMsgPackDic.Remove(bmp.timeStamp);
    }
}
}
