/*
 * Runs one TCP endpoint, either as a client connected to a single server or as a server that
 * accepts many sockets, and keeps every live connection as a ClientInfo in bindList. Receive
 * callbacks run on socket threads and only append raw bytes to each ClientInfo's allBuffer. Every
 * 0.1 s the SplitAndPollThread coroutine cuts those bytes into MsgPack packets, hands
 * PublicObjectMsg packets to NetDelegateEventManager and the TcpPackInterFace receiver, and drops
 * sockets that report disconnected. startingState gates every callback and loop, so ClientStart or
 * ServerStart must run first and Close stops them all. Sends encode a PublicObjectMsg with a
 * recall ID so that a reply can be matched to a registered EventInfo.
 */
using System;
using UnityEngine;
using System.Collections;
using S.Serialize;
using S.Net;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;

namespace S.Net
{
/// <summary>
/// Tcp通信器 构建一个Tcp通信器
/// </summary>
public class TcpCommunicator : PoolBase
{
    /// <summary>
    /// 当前通信器工作模式
    /// </summary>
    enum Mode : int
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 客户端模式
        /// </summary>
        Client,
        /// <summary>
        /// 服务器模式
        /// </summary>
        Server,
    }
    /// <summary>
    /// 显示调试日志？
    /// </summary>
    public static bool msgLog=false;
    /// <summary>
    /// 服务器客户端包
    /// </summary>
    public ClientInfoList bindList = new ClientInfoList();
    /// <summary>
    /// 黑名单
    /// </summary>
    List<string> blackList = new List<string>();
    /// <summary>
    /// 清空黑名单
    /// </summary>
    public void ClearBlackList()
    {
        blackList.Clear();
    }
    /// <summary>
    /// 添加黑名单地址
    /// </summary>
    /// <param name="ip">Ip.</param>
    public void AddBlackListIp(string ip)
    {
        blackList.Add(ip);
    }
    /// <summary>
    /// 客户端掉线时调用
    /// </summary>
    public ClientConnectEvent disconnectedEvent;
    /// <summary>
    /// 客户端连接成功事件 客户端模式下使用
    /// </summary>
    public ClientConnectEvent conecetedEvent;
    /// <summary>
    /// Tcp客户端
    /// </summary>
    protected TcpClient tcpClient;
    /// <summary>
    /// Tcp服务器
    /// </summary>
    protected TcpListener tcpListener;
    /// <summary>
    /// [服务器模式]最大接入数
    /// </summary>
    public int maxCustomLimit = 1000;
    /// <summary>
    /// 当前通信端口
    /// </summary>
    public int port;
    /// <summary>
    /// Tcp通信状态
    /// </summary>
    [System.NonSerializedAttribute]
    public bool startingState = false;
    /// <summary>
    /// Tcp 拆包线程
    /// </summary>
    Coroutine splitAndPollThread;
    /// <summary>
    /// Tcp接收器
    /// </summary>
    TcpPackInterFace tcpPackInterFace;
    /// <summary>
    ///本机的工作模式
    /// </summary>
    Mode mode = Mode.None;
    /// <summary>
    /// 超时时间
    /// </summary>
    public float pollTimer;
    /// <summary>
    /// 当前服务器最大轮询时间
    /// </summary>
    static float maxPollTime = 1f;
    /// <summary>
    /// 服务器当前连接数
    /// </summary>
    public int customCount;
    /// <summary>
    /// True once the number of added connections reaches maxCustomLimit; with the default 1000, the
    /// 1001st accepted socket is closed in BeginAccept instead of being added. customCount is
    /// raised in Add and lowered in Remove and Clear, and is never recounted from bindList.
    /// </summary>
    public  bool fullLoad
    {
        get
        {
            return customCount >= maxCustomLimit;
        }
    }
    /// <summary>
    /// 侦听连接IAsync模式返回对象
    /// </summary>
    IAsyncResult acceptSocketIAsyncResult;
    /// <summary>
    /// 接收消息IAsync模式返回对象
    /// </summary>
    IAsyncResult receiveIAsyncResult;
    /// <summary>
    /// 关闭Tcp
    /// </summary>
    public void Close()
    {
        // Clear disconnects and removes every tracked connection and lowers customCount by their
        // number before the sockets themselves are shut.
        Clear();

        // Once startingState is false, pending receive, accept and send callbacks skip their work,
        // and the SplitAndPollThread loop exits at its next check.
        startingState = false;

        mode = Mode.None;

        if (receiveIAsyncResult != null) receiveIAsyncResult.AsyncWaitHandle.Close();

        if (acceptSocketIAsyncResult != null) acceptSocketIAsyncResult.AsyncWaitHandle.Close();

        // StopCoroutine ends the split loop at once rather than waiting for its 0.1 s wait to
        // finish.
        if (splitAndPollThread != null) StopCoroutine(splitAndPollThread);

        if (tcpClient != null)
        {
            tcpClient.Close();
            // The field is cleared under a lock on the old instance; ClientStart treats a null
            // tcpClient as not started, so a later start call can create a new one.
            lock (tcpClient)
            {

                tcpClient = null;
            }
        }
        if (tcpListener != null)
        {
            tcpListener.Stop();
            lock (tcpListener)
            {

                tcpListener = null;
            }
        }
    }
    /// <summary>
    /// Unity calls this when the component is destroyed; the sockets are closed before WillDestroy
    /// from PoolBase runs.
    /// </summary>
    void OnDestroy()
    {
        Close();
        WillDestroy();
    }
    /// <summary>
    /// 初始化一个TCP客户端
    /// </summary>
    /// <param name="ip">Ip.</param>
    /// <param name="port">端口</param>
    /// <param name="tcpPackInterFace">Tcp接收器</param>
    public  void ClientStart(string ip, int port,TcpPackInterFace tcpPackInterFace=null)
    {
        // A second call while a client exists is ignored; only Close resets tcpClient to null.
        if (tcpClient != null)
            return;
        this.tcpPackInterFace = tcpPackInterFace;
        this.port = port;
        NetEventControler.Check();
        try
        {

            // The connect completes on a socket thread and the callback body runs there; a failed
            // EndConnect logs and calls Close, which leaves the communicator able to start again.
            tcpClient = new TcpClient();
            //连接到服务器
            tcpClient.BeginConnect(ip, port, ConnectCallBack => {
                try { tcpClient.EndConnect(ConnectCallBack); }
                catch (Exception ex)
                {
                    Msg.Log("TCP 连接服务器失败:" + ip + ":" + port + "\n" + ex.Message);
                    Close();
                    return;
                }
                ClientInfo clientInfo = new ClientInfo(tcpClient.Client);
                // startingState is still false at this point, so the BeginReceive inside Add
                // returns at once; receiving on this connection starts from the recall lambda
                // below.
                Add(clientInfo);
                startingState = true;
                WillStart();
                if (conecetedEvent != null)
                {
                    conecetedEvent(new IPInfo(clientInfo.IPEndPoint));
                }
                // A fresh timestamp ID registers the lambda as a recall event, and CheckRecalEvent
                // is then called on that ID straight away. Starting the receive and the
                // SplitAndPollThread coroutine therefore goes through NetDelegateEventManager
                // instead of being done directly in this callback.
                long deCallID = SocketHelp.NewTimeStamp;
                NetDelegateEventManager.CreateRecalEvent(new EventInfo(e => {
                    Msg.Log("TCP 客户端连接服务器成功!" + port);
                    BeginReceive(clientInfo);//开始接收
                    splitAndPollThread = StartCoroutine(SplitAndPollThread());
                }, string.Empty), deCallID, poolID);
                NetDelegateEventManager.CheckRecalEvent(deCallID, poolID, new object[0]);
                // mode becomes Client only after a successful connect, so Remove's
                // close-when-empty rule applies only to a connected client.
                mode = Mode.Client;
            }, null);
        }
        catch (Exception ex)
        {
            //产生一个异常向上层汇报
            if (msgLog)
            {
                Msg.Log("TCP 端口绑定异常:" + port + "\n" + ex.ToString());
            }
        }
    }
    /// <summary>
    /// 初始化一个TCP服务器
    /// </summary>
    /// <param name="port"></param>
    public void ServerStart(int port, TcpPackInterFace tcpPackInterFace)
    {

        // Ignored while a listener exists; a failed bind below resets tcpListener to null so the
        // call can be retried.
        if (tcpListener != null)
            return;
        this.tcpPackInterFace = tcpPackInterFace;
        this.port = port;
        NetEventControler.Check();
        try
        {
            tcpListener = new TcpListener(SocketHelp.bindAddress, port);
            //接受到的请求队列
            tcpListener.Start(maxCustomLimit);

        }
        catch (Exception ex)
        {
            //产生一个异常向上层汇报
            if (msgLog)
            {
                Msg.Log("TCP 端口绑定异常:" + port + "\n" + ex.ToString());
            }
            tcpListener = null;
            return;
        }
        WillStart();
        startingState = true;
        // The coroutine starts before the first BeginAccept, so accepted sockets are polled as
        // soon as Add puts them in bindList.
        splitAndPollThread = StartCoroutine(SplitAndPollThread());
        //只要发现东西，就反射一下
        BeginAccept();

        //标记当前通信器为服务器模式
        mode = Mode.Server;
        if (msgLog)
        {
            Msg.Log("TCP 绑定侦听端口:" + port);
        }
    }
    /// <summary>
    /// 拆包线程
    /// </summary>
    /// <returns></returns>
    IEnumerator SplitAndPollThread()
    {

        // Unity runs this coroutine on the main thread, one pass over all connections every 0.1 s
        // while startingState holds.
        while (startingState)
        {
            // The list lock is held for the whole pass because Add, called from accept and connect
            // callbacks on socket threads, appends to the same list.
            lock (bindList.clientInfo)
            {
                for (int e = 0; e < bindList.clientInfo.Count; e++)
                {//解包相关
                    ClientInfo info = bindList.clientInfo[e];
                    // Several packets can arrive in one read, so splitting repeats until fewer
                    // than 16 bytes remain or SplitAllBuffer returns null. In the null case the
                    // leftover bytes wait for the next pass, 0.1 s later.
                    while (info.allBuffer.Count >= 16)//判断最低数据体长度为16
                    {//拆包
                        MsgPack msgPack = info.allBuffer.SplitAllBuffer(true);
                        if (msgPack != null)
                        {
                            switch ((EUM)msgPack.msgID)
                            {
                                case EUM.PublicObjectMsg:
                                    {
                                        if (msgLog)
                                        {
                                            Msg.Log(" 解出包：" + msgPack.msgID + "\n" + info.allBuffer.Count);
                                        }
                                        // The packet is passed on only when CheckRecalEvent
                                        // returns true. It is queued through NetEventControler
                                        // with the MsgPack and the ClientInfo as parameters 0 and
                                        // 1, which the lambda reads back with GetParams.
                                        if (NetDelegateEventManager.CheckRecalEvent(msgPack.recallID, poolID, new object[] { msgPack, info.IPEndPoint, null }))
                                        {
                                            if (tcpPackInterFace != null)
                                            { //扔事件队列处理
                                                NetEventControler.CreateEventInfo(new EventInfo(_e =>
                                                          {
                                                              MsgPack _msgPack = _e.GetParams<MsgPack>(0, true);
                                                              ClientInfo _info = _e.GetParams<ClientInfo>(1, true);
                                                              tcpPackInterFace.GetTcpPackage(_msgPack, _info.client, _info.IPEndPoint.ToIPInfo());
                                                          }, string.Empty, new object[] { msgPack, info })); 
                                            }
                                        }

                                    }
                                    break;
                            }

                        }
                        else
                        {
                            if (msgLog)
                            {
                                Msg.Log("无法顺利拆包：" + info.allBuffer.Count);
                            }
                            break;
                        }
                    }
                    // A closed peer is reported through disconnectedEvent and removed here,
                    // including one closed by BeginReceive on a zero-byte read. Remove takes the
                    // same lock again, which Monitor allows on the owning thread.
                    if (!info.client.Connected)
                    {
                        if (disconnectedEvent != null)
                        {
                            disconnectedEvent(info.IPEndPoint.ToIPInfo());
                        }
                        Remove(e);
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
        if (msgLog)
        {
            Msg.Log(" 断开连接/拆包 [线程终止]！ ");
        }
    }
    /// <summary>
    /// 监听状态
    /// </summary>
    public void BeginAccept()
    {
        // Accept re-arms itself from its own callback, so one call keeps the server accepting
        // until startingState drops or the listener is released.
        if (!startingState)
            return;
        if (tcpListener == null)
            return;
        acceptSocketIAsyncResult = tcpListener.BeginAcceptSocket(AcceptCallback => {
            if (startingState && tcpListener != null)
            {
                try
                {
                    Socket client = tcpListener.EndAcceptSocket(AcceptCallback);
                    if (msgLog)
                    {
                        Msg.Log("用户接入：" + client.RemoteEndPoint.ToString());

                    }
                    // The full-load check comes before the blacklist check. Both rejections close
                    // the socket without counting it, and the callback still calls BeginAccept to
                    // wait for the next client.
                    if (fullLoad)
                    {
                        if (msgLog)
                        {
                            Msg.Log("服务器过载！来自请求的用户：" + client.RemoteEndPoint.ToString());
                        }
                        client.Close();
                    }
                    else if (blackList.Contains(((IPEndPoint)client.RemoteEndPoint).Address.ToString()))
                    {
                        client.Close();
                    }
                    else
                    {
                        if (msgLog)
                        {
                            Msg.Log("用户加入列表：" + client.RemoteEndPoint.ToString());
                        }
                        ClientInfo info = new ClientInfo(client);
                        Add(info);
                    }
                    BeginAccept();
                }
                catch (Exception ex)
                {
                    // A failing EndAcceptSocket is logged, and accepting continues with a new
                    // BeginAccept.
                    if (msgLog)
                    {
                        Msg.Log(" 侦听用户异常!" + ex.ToString());
                    }
                    BeginAccept();
                }
            }
        }, null);
    }
    /// <summary>
    /// 接收状态，启动自动轮询
    /// </summary>
    /// <param name="info"></param>
    protected void BeginReceive(ClientInfo info)
    {
        if (!startingState)
            return;
        if (info == null)
            return;
        // Each receive gets its own buffer of SocketHelp.bufferSize bytes, and only the first num
        // bytes of it are handed to allBuffer.Add.
        byte[] byteBuffer = new byte[SocketHelp.bufferSize];

        receiveIAsyncResult = info.client.BeginReceive(byteBuffer, 0, SocketHelp.bufferSize, SocketFlags.None, delegate (IAsyncResult ReceiveFromCallBack) {
            if (startingState && info != null)
            {
                try
                {
                    //此时的返回结果就是接收的消息的长度
                    int num = info.client.EndReceive(ReceiveFromCallBack);
                    // A positive count is appended and the next receive is queued. A zero count
                    // means the peer closed, so the socket is closed and the poll loop removes it
                    // later. A SocketException is logged and ends receiving on this socket without
                    // closing it.
                    if (num > 0)
                    {
                        info.allBuffer.Add(byteBuffer, num);

                        if (startingState)
                        {
                            BeginReceive(info);
                        }
                    }
                    else
                    {
                        info.client.Close();//对方已断开
                    }
                }
                catch (SocketException ex)
                {
                    if (msgLog)
                    {
                        Msg.Log("Receive异常：\n" + ex);
                    }
                }
            }
        }, null);

    }
    /// <summary>
    /// 添加一个客户
    /// </summary>
    /// <param name="info">Info.</param>
    public void Add(ClientInfo info)
    {
        // customCount is raised before the list changes. Receiving starts here only if
        // startingState is already true.
        customCount += 1;
        lock (bindList.clientInfo)
        {
            bindList.clientInfo.Add(info);
        }
        BeginReceive(info);
    }
    /// <summary>
    /// 清空所有连接
    /// </summary>
    public void Clear()
    {
        lock (bindList)
        {

            customCount -= bindList.clientInfo.Count;
            // The i--, i++ step leaves i at 0, so each pass removes the first entry until the list
            // is empty. Errors from Disconected are swallowed so that one bad socket does not stop
            // the others from being removed.
            for (int i = 0; i < bindList.clientInfo.Count; i--, i++)
            {
                ClientInfo info = bindList.clientInfo[i];
                try
                {
                    Disconected(info.client);
                }
                catch
                {

                }
                bindList.clientInfo.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// 移除一个客户端
    /// </summary>
    /// <param name="index"></param>
    public void Remove(int index)
    {
        // An empty list returns without touching customCount. In client mode the server connection
        // is the only entry, so removing it also closes the whole communicator.
        if (bindList.clientInfo.Count == 0)
        {
            return;
        }
        customCount -= 1;
        lock (bindList.clientInfo)
        {
            bindList.clientInfo[index] = null;
            bindList.clientInfo.RemoveAt(index);
            if (mode == Mode.Client)
            {
                //当前是客户端通信器，无任何通信
                if (bindList.clientInfo.Count == 0)
                {
                    Close();
                }
            }
        }
        if (msgLog)
        {
            Msg.Log("剩余客户:" + bindList.clientInfo.Count);
        }
    }

    /// <summary>
    /// 给指定连接发送TCP信息
    /// 异步模式
    /// 这里client参数表示自己发送,
    /// 如果对发送的数据感兴趣，可以添加事件委托
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="client"></param>
    /// <param name="eventInfo"></param>
    public void TcpSend(PublicObjectMsg obj, Socket client, EventInfo eventInfo = null)
    {
        // A null socket means the client's own connection. deCallID stays -1 when no EventInfo is
        // given; otherwise it is a new timestamp encoded into the packet.
        if (client == null)
        {
            client = tcpClient.Client;
        }
        if (client == null || !startingState)
            return;
        long deCallID = -1;
        if (eventInfo != null)
            deCallID = SocketHelp.NewTimeStamp;

        byte[] buff = SocketHelp.GetMsgByteArray(deCallID, (int)EUM.PublicObjectMsg, obj);
        int length = -1;
        try
        {
            if (client != null && startingState)
            {
                // BeginSend only queues the bytes, and its callback records the sent length and
                // logs. Exceptions thrown while starting the send are logged and swallowed.
                client.BeginSend(buff, 0, buff.Length, SocketFlags.None, SendToCallback => {
                    if (startingState)
                    {
                        Socket innerClient = (Socket)SendToCallback.AsyncState;
                        length = innerClient.EndSend(SendToCallback);
                        if (msgLog)
                        {
                            Msg.Log("TCP 发送 完毕：" + obj.msgID);
                        }
                    }
                }, client);
            }
        }
        catch (Exception ex)
        {
            if (msgLog)
            {
                Msg.Log("TCP 发送异常：\n" + ex);
            }
        }
        // The EventInfo is registered under the same ID after the send starts; SplitAndPollThread
        // hands each incoming packet's recallID to CheckRecalEvent with the same poolID.
        if (eventInfo != null)
        {
            NetDelegateEventManager.CreateRecalEvent(eventInfo, deCallID, poolID);
        }
    }

    /// <summary>
    /// Raises disconnectedEvent with the remote endpoint, then starts a graceful disconnect;
    /// passing true to BeginDisconnect lets the socket be reused after EndDisconnect.
    /// </summary>
    public void Disconected(Socket client)
    {

        if (client != null)
        {
            if (msgLog)
            {
                Msg.Log("与服务器 断开连接:" + client.ToString());
            }
            if (disconnectedEvent != null)
            {
                disconnectedEvent(new IPInfo((IPEndPoint)client.RemoteEndPoint));
            }
            client.BeginDisconnect(true, e => {
                Socket _client = (Socket)e.AsyncState;
                _client.EndDisconnect(e);
            }, client);
        }
    }
    /// <summary>
    /// 给 与之通信的服务 发送消息
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="eventInfo"></param>
    public void TcpSend(PublicObjectMsg obj, EventInfo eventInfo = null)
    {
        // Client-mode shortcut that logs and returns when no client exists, and otherwise sends on
        // the client's own socket.
        if (tcpClient == null)
        {
            Msg.Log("你尚未连接任何服务器");
            return;
        }
        TcpSend(obj, tcpClient.Client, eventInfo);
    }
    /// <summary>
    /// 向列表中每个客户端发送
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="eventInfo"></param>
    public void ServerSendAll(PublicObjectMsg obj, EventInfo eventInfo = null)
    {
        // Server-mode send to every connection: each client gets its own TcpSend call, so with an
        // EventInfo each client's packet registers a separate recall ID for the same EventInfo.
        if (tcpListener == null)
        {
            Msg.Log("服务器还未启动");
            return;
        }
        lock (bindList.clientInfo)
        {
            foreach (var item in bindList.clientInfo)
            {
                TcpSend(obj, item.client, eventInfo);
            }
        }
    }

    /// <summary>
    /// 给指定连接发送TCP信息
    /// callID 由属主通信器统一管理
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="client"></param>
    /// <param name="recallID"></param>
    public void TcpSend(PublicObjectMsg obj, Socket client, long recallID)
    {

        // Works like the EventInfo overload, except that the caller supplies the recall ID and
        // nothing is registered with NetDelegateEventManager.
        if (client == null)
        {
            client = tcpClient.Client;
        }
        if (msgLog)
        {
            Msg.Log("TCP 开始 发送：" + obj.msgID);
        }
        if (client == null || !startingState)
            return;
        byte[] buff = SocketHelp.GetMsgByteArray(recallID, (int)EUM.PublicObjectMsg, obj);
        int length = -1;
        try
        {
            if (client != null && startingState)
            {

                client.BeginSend(buff, 0, buff.Length, SocketFlags.None, SendToCallback => {
                    if (startingState)
                    {
                        Socket innerClient = (Socket)SendToCallback.AsyncState;
                        length = innerClient.EndSend(SendToCallback);
                        if (msgLog)
                        {
                            Msg.Log("TCP 发送 完毕：" + obj.msgID);
                        }
                    }
                }, client);
            }
        }
        catch (Exception ex)
        {
            if (msgLog)
            {
                Msg.Log("TCP 发送异常：\n" + ex);
            }
        }
    }
}
}
