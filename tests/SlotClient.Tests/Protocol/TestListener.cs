// Loopback peer for the socket tests: accepts the client, reads its frames, answers what the test sets;
// LoopLink joins a SocketClient to it, routed by ProtoHandler.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ProtoBuf;
using DALROVAN.Protocol;
using DALROVAN.HitMillions.Net;
using Xunit;

public sealed class TestListener : IDisposable
{
    readonly TcpListener l = new TcpListener(IPAddress.Loopback, 0);
    Socket s;
    public readonly int Port;
    public TestListener() { l.Start(); Port = ((IPEndPoint)l.LocalEndpoint).Port; }

    public void Accept()
    {
        var t = l.AcceptSocketAsync();
        Assert.True(t.Wait(5000), "no connect");
        s = t.Result;
        s.ReceiveTimeout = 5000;
    }

    byte[] Read(int n)
    {
        var b = new byte[n];
        for (int r = 0; r < n; r += s.Receive(b, r, n - r, SocketFlags.None)) { }
        return b;
    }

    static int Be(byte[] b, int at) { return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(b, at)); }

    // The next frame must carry id; its body is decoded as T.
    public T Read<T>(int id)
    {
        var h = Read(8);
        Assert.Equal(id, Be(h, 4));
        var m = Serializer.Deserialize<Message>(new MemoryStream(Read(Be(h, 0))));
        Assert.Equal(1, m.head.version);
        return Serializer.Deserialize<T>(new MemoryStream(m.body));
    }

    // Sends one frame as the server does; cuts split it into separate writes.
    public void Send(int id, object body, params int[] cuts)
    {
        var b = new MemoryStream();
        Serializer.Serialize(b, body);
        var m = new MemoryStream();
        Serializer.Serialize(m, new Message { head = new Head { version = 1 }, body = b.ToArray() });
        var f = new MemoryStream();
        f.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)m.Length)), 0, 4);
        f.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(id)), 0, 4);
        m.WriteTo(f);
        var a = f.ToArray();
        int at = 0;
        foreach (int c in cuts) { s.Send(a, at, c - at, SocketFlags.None); at = c; Thread.Sleep(30); }
        s.Send(a, at, a.Length - at, SocketFlags.None);
    }

    public void Drop() { s.Close(); }
    public void Dispose() { s?.Close(); l.Stop(); }
}

public abstract class LoopLink : IDisposable
{
    protected readonly TestListener srv = new TestListener();
    protected readonly SocketClient cli;

    protected LoopLink()
    {
        GameNotificationMsgHandler.InitProtoHandler();
        FriendsProtoHandler.InitProtoHandler();
        cli = new SocketClient("127.0.0.1", srv.Port);
        cli.OnData += ProtoHandler.OnData;
        cli.Connect();
        srv.Accept();
        Until(cli.IsConnected);
    }

    public void Dispose() { cli.Close(); srv.Dispose(); }

    protected static void Until(Func<bool> f)
    {
        for (int i = 0; !f(); i++) { Assert.True(i < 500, "timed out"); Thread.Sleep(10); }
    }

    // The request reaches the peer under its id with its fields.
    protected void Ask<T>(int id, T req, Func<T, string> fields, string want)
    {
        Assert.True(cli.SendPBMessage(id, req));
        Assert.Equal(want, fields(srv.Read<T>(id)));
    }
}
