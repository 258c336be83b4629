/*
 * Tests the socket layer by running real UDP and TCP peers on loopback ports and stepping the
 * engine loop until logged lines or callbacks show the expected result. Each test gets a fresh
 * engine loop and a hook on the application log. The hook records every message and counts logged
 * exceptions, and several tests require that count to stay at zero. FreePort picks ports, Peer
 * builds a UDP message pair, and RunUntil polls a condition while frames run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using S.Net;
using UnityEngine;
using Xunit;

public class NetTests : IDisposable
{
    readonly List<string> logs = new List<string>();
    int exceptions;

    public NetTests()
    {
        EngineLoop.Reset();
        SocketHelp.bindAddress = IPAddress.Loopback;
        new GameObject("MainCamera").AddComponent<Camera>();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string text, string stack, LogType type)
    {
        // The log list is shared with Logged, Count and the wait conditions, and all of them take
        // this same lock.
        lock (logs) { logs.Add(text); if (type == LogType.Exception) exceptions++; }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineLoop.Reset();
    }

    bool Logged(string text) { lock (logs) return logs.Contains(text); }

    int Count(string text) { lock (logs) return logs.FindAll(l => l == text).Count; }

    /// <summary>Runs frames at about real time until done or the time is up.</summary>
    static bool RunUntil(Func<bool> done, double seconds = 6)
    {
        var watch = Stopwatch.StartNew();
        // Frames of 0.02 s with a 20 ms sleep keep game time near wall time while the sockets
        // work. The default 6 s allows about 300 frames, and false means the condition never held,
        // which fails the calling assertion.
        while (!done())
        {
            if (watch.Elapsed.TotalSeconds > seconds) return false;
            EngineLoop.RunFrame(0.02f);
            Thread.Sleep(20);
        }
        return true;
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free UDP port. Starting and stopping a TCP listener on the
        // same number checks that it is free for TCP too, and both sockets are released when the
        // method returns.
        using var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        using var tcp = new TcpListener(IPAddress.Loopback, ((IPEndPoint)probe.Client.LocalEndPoint).Port);
        tcp.Start();
        tcp.Stop();
        return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
    }

    static UdpTest Peer(string name, int port, int otherPort)
    {
        var go = new GameObject(name);
        go.AddComponent<UdpCommunicator>().port = port;
        var peer = go.AddComponent<UdpTest>();
        peer.myName = name;
        peer.otherClientIP = new IPInfo("127.0.0.1", otherPort);
        return peer;
    }

    [Fact]
    public void UdpTestPeersExchangeMessageAndFile_AndADeadPeerEndsInTheTimeoutNotice()
    {
        int portA = FreePort(), portB = FreePort();
        var a = Peer("A", portA, portB);
        var b = Peer("B", portB, portA);
        // One frame lets both components start before the first send.
        EngineLoop.RunFrame(0.02f);
        a.SendMsg();
        Assert.True(RunUntil(() => Logged("B Recall To :A : You are welcome!")));
        Assert.True(Logged("A Send To :B : Hello"));
        a.SendFile();
        Assert.True(RunUntil(() => Logged("B Send File To :A : 1048576")));
        Assert.True(Logged("A Send File To :B : 1048576"));

        UnityEngine.Object.Destroy(b.gameObject);
        EngineLoop.RunFrame(0.02f);
        a.SendMsg();
        // The notice carries a RecallMsg, so the reply callback reads no name and no content.
        Assert.True(RunUntil(() => Logged(" Recall To :A : ")));
        Assert.Equal(0, exceptions);
    }

    class EchoReceiver : TcpPackInterFace
    {
        public TcpCommunicator server;
        public void GetTcpPackage(MsgPack pack, Socket client, IPInfo ipInfo)
        {
            // The reply goes out with the incoming recallID, which routes it to the callback the
            // client passed to TcpSend.
            server.TcpSend(new PublicObjectMsg(1, "re:" + pack.obj.GetInvokeParams<string>(0)), client, pack.recallID);
        }
    }

    [Fact]
    public void TcpClientRequestReachesServerAndTheReplyRunsItsCallback_AnUnreachableServerIsReported()
    {
        int port = FreePort();
        var go = new GameObject("Tcp");
        var server = go.AddComponent<TcpCommunicator>();
        var client = go.AddComponent<TcpCommunicator>();
        server.ServerStart(port, new EchoReceiver { server = server });
        client.ClientStart("127.0.0.1", port);
        Assert.True(RunUntil(() => client.startingState));
        string reply = null;
        // The callback's first argument is the reply's MsgPack, whose message holds the echoed
        // string as its first argument.
        client.TcpSend(new PublicObjectMsg(1, "hi"), new EventInfo(e => reply = e.GetInvokeParams<MsgPack>(0).obj.GetInvokeParams<string>(0)));
        Assert.True(RunUntil(() => reply != null));
        Assert.Equal("re:hi", reply);

        var lone = go.AddComponent<TcpCommunicator>();
        int deadPort = FreePort();
        lone.ClientStart("127.0.0.1", deadPort);
        Assert.True(RunUntil(() => { lock (logs) return logs.Exists(l => l.StartsWith("TCP 连接服务器失败:127.0.0.1:" + deadPort)); }));
        Assert.False(lone.startingState);
        // The failed attempt leaves the client free to connect again.
        lone.ClientStart("127.0.0.1", port);
        Assert.True(RunUntil(() => lone.startingState));
    }

    class CountReceiver : TcpPackInterFace
    {
        public int count;
        public void GetTcpPackage(MsgPack pack, Socket client, IPInfo ipInfo) { count++; }
    }

    [Fact]
    public void TcpServerFailsOnABusyPort_TurnsAwayBlockedAndSurplusClients_SplitsEveryWaitingMessage_AndDropsAClosedPeer()
    {
        int port = FreePort();
        var go = new GameObject("Tcp");
        var server = go.AddComponent<TcpCommunicator>();
        var receiver = new CountReceiver();
        using (var taken = new TcpListener(IPAddress.Loopback, port))
        {
            taken.Start();
            server.ServerStart(port, receiver);
            Assert.False(server.startingState);
        }
        // The using block above has disposed the busy listener, so this ServerStart can bind the
        // same port.
        server.maxCustomLimit = 1;
        // With one client allowed and the loopback address blacklisted, the first client is
        // disconnected before the server counts it.
        server.AddBlackListIp("127.0.0.1");
        server.ServerStart(port, receiver);
        Assert.True(server.startingState);
        bool turnedAway = false;
        var blocked = go.AddComponent<TcpCommunicator>();
        blocked.disconnectedEvent = ip => turnedAway = true;
        blocked.ClientStart("127.0.0.1", port);
        Assert.True(RunUntil(() => turnedAway));
        Assert.Equal(0, server.customCount);

        server.ClearBlackList();
        var a = go.AddComponent<TcpCommunicator>();
        a.ClientStart("127.0.0.1", port);
        Assert.True(RunUntil(() => a.startingState && server.customCount == 1));
        turnedAway = false;
        var surplus = go.AddComponent<TcpCommunicator>();
        surplus.disconnectedEvent = ip => turnedAway = true;
        // a holds the only allowed slot, so the limit turns this second client away.
        surplus.ClientStart("127.0.0.1", port);
        Assert.True(RunUntil(() => turnedAway));

        for (int i = 0; i < 30; i++) a.TcpSend(new PublicObjectMsg(1, "m" + i));
        // Waiting frames are all split at once, not one each tenth of a second (3 s for 30).
        Assert.True(RunUntil(() => receiver.count == 30, 1.5));
        IPInfo gone = null;
        server.disconnectedEvent = ip => gone = ip;
        a.Close();
        Assert.True(RunUntil(() => gone != null && server.customCount == 0));
        Assert.Equal(0, exceptions);
    }

    [Fact]
    public void StandaloneNetCallRunsAtOnce_AndARegisteredObjectCarriesItsID()
    {
        NetWorkBehavior.LoadAssembly();
        var go = new GameObject("Chara");
        new GameObject("Shadow").AddComponent<ShadowCtl>().transform.SetParent(go.transform);
        new GameObject("BoxShape").AddComponent<BoxCollider>().transform.SetParent(go.transform);
        var chara = go.AddComponent<CharaCtl>();
        // LoadAssembly must run first so the call below can be found by name; SetIDObject ties the
        // new ID and the character both ways.
        int id = NetWorkIDManager.GetNewID;
        NetWorkIDManager.SetIDObject(id, chara);
        Assert.Equal(id, chara.netWorkID);
        Assert.Same(chara, NetWorkIDManager.objList[id]);
        // faceRate's setter calls Invoke(NetFaceRate, value), which reads the value through ArgsInfo.
        chara.faceRate = 1;
        // Facing 1 gives a negative x scale; the network call below sends -1 and flips it back to
        // positive.
        Assert.True(go.transform.localScale.x < 0);
        // A call received over TCP runs the method found by LoadAssembly on the object registered under the sent ID.
        var call = new PublicObjectMsg((int)NMI.NetCall, "CharaCtl.NetFaceRate", id, -1);
        // The pack goes straight to the receiver with recallID 0 and no socket or address, as if
        // it had arrived over TCP.
        go.AddComponent<NetSeniorSender>().GetTcpPackage(new MsgPack(0, call), null, null);
        Assert.True(go.transform.localScale.x > 0);
    }

    [Fact]
    public void AnEmptyPayloadFrameIsSplitAlone_AndIPInfoComparesWithNull()
    {
        // The frame is a 4-byte length of 16 that counts itself, the 8-byte recallID 7 and the
        // 4-byte msgID 9, with no payload: 4 + 8 + 4 = 16. A Count of 0 afterwards shows the split
        // consumed the whole frame.
        var frame = new List<byte>(BitConverter.GetBytes(16));
        frame.AddRange(BitConverter.GetBytes(7L));
        frame.AddRange(BitConverter.GetBytes(9));
        var buffer = new ByteBuffer(frame.ToArray());
        Assert.Equal(9, buffer.SplitAllBuffer(false).msgID);
        Assert.Equal(0, buffer.Count);

        IPInfo none = null;
        Assert.True(none == null);
        Assert.False(new IPInfo("127.0.0.1", 1) == none);
        Assert.True(none != new IPInfo("127.0.0.1", 1));
    }

    [Fact]
    public void UdpSelfSendWithoutACallbackReturns_AndAPortPastTheRangeFailsAtOnce()
    {
        var c = new GameObject("C").AddComponent<UdpCommunicator>();
        c.UdpStart(FreePort());
        // Sending to its own port with no callback requested must return rather than wait for a
        // reply.
        c.UdpSend(new PublicObjectMsg(1, "x"), new IPInfo("127.0.0.1", c.port), -1, false);

        var d = new GameObject("D").AddComponent<UdpCommunicator>();
        Exception thrown = null;
        // 65536 is one past the highest port number. The start runs on a background thread joined
        // with a 5 s limit, so a hang fails the test instead of stalling the run.
        var start = new Thread(() => thrown = Record.Exception(() => d.UdpStart(65536))) { IsBackground = true };
        start.Start();
        Assert.True(start.Join(5000));
        Assert.IsType<ArgumentOutOfRangeException>(thrown);
    }

    [Fact]
    public void UdpWhitelistFiltersBySender_AndABindFallbackKeepsTheBoundPort()
    {
        int portA = FreePort(), portB = FreePort();
        var a = Peer("A", portA, portB);
        var b = Peer("B", portB, portA);
        b.GetComponent<UdpCommunicator>().AddWhiteListIp("127.0.0.1");
        EngineLoop.RunFrame(0.02f);
        a.SendMsg();
        Assert.True(RunUntil(() => Logged("B Recall To :A : You are welcome!")));
        b.GetComponent<UdpCommunicator>().ClearWhiteList();
        b.GetComponent<UdpCommunicator>().AddWhiteListIp("127.0.0.2");
        a.SendMsg();
        Assert.True(RunUntil(() => Logged(" Recall To :A : ")));
        // The Hello send line appears once: only the exchange B accepted logged it.
        Assert.Equal(1, Count("A Send To :B : Hello"));

        using var taken = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        int takenPort = ((IPEndPoint)taken.Client.LocalEndPoint).Port;
        var c = new GameObject("C").AddComponent<UdpCommunicator>();
        // Another socket holds the port, so UdpStart binds elsewhere and stores the port it got. A
        // new socket failing to open on that port shows that c holds it.
        c.UdpStart(takenPort);
        Assert.NotEqual(takenPort, c.port);
        Assert.Throws<SocketException>(() => new UdpClient(new IPEndPoint(IPAddress.Loopback, c.port)));
    }
}
