// A second player on the server stand-in's socket, framed as SocketClient frames: verifies as a user the test adds, sends and keeps what it gets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ProtoBuf;
using DALROVAN.Protocol;
using DALROVAN.Protocol.connect;

public sealed class Peer : IDisposable
{
	/// <summary>
	/// Connects to the port the client's SDK uses, so this peer reaches the same server.
	/// </summary>
	readonly TcpClient c = new TcpClient();
	readonly NetworkStream n;
	/// <summary>
	/// Message id and raw body for each frame, in arrival order; the reader thread adds and Wait
	/// removes, both under this lock.
	/// </summary>
	readonly List<KeyValuePair<int, byte[]>> got = new List<KeyValuePair<int, byte[]>>();
	public readonly GameServer.User User;

	public Peer(GameServer.Server srv, string uid, string name)
	{
		// The user is added under the server's lock before connecting, so verification finds it.
		User = new GameServer.User { Uid = uid, Skey = "k" + uid, DeviceId = "peer" + uid, Name = name, InviteCode = "2" + uid, Chips = 1000 };
		lock (srv.State.Lock) srv.State.Users[uid] = User;
		c.Connect("127.0.0.1", HitMillionsCasinoSDK._port);
		n = c.GetStream();
		// The background reader starts before the verify request, and Wait then takes ack 12 from
		// its list.
		new Thread(Read) { IsBackground = true }.Start();
		Send(11, new VerifyReq { userId = uid, sessionKey = User.Skey });
		Wait<VerifyAck>(12);
	}

	/// <summary>
	/// Always big-endian: 5 is sent as 00 00 00 05 on any host.
	/// </summary>
	static byte[] BE(int v) { return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v)); }
	static int BE(byte[] b, int o) { return b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]; }

	public void Send(int id, object msg)
	{
		var body = new MemoryStream();
		Serializer.NonGeneric.Serialize(body, msg);
		var frame = new MemoryStream();
		Serializer.Serialize(frame, new Message { head = new Head { version = 1, sequence = 1 }, body = body.ToArray() });
		byte[] f = frame.ToArray();
		// The header holds the length of the serialized Message and then the id; the length leaves
		// out those 8 header bytes.
		n.Write(BE(f.Length).Concat(BE(id)).Concat(f).ToArray(), 0, f.Length + 8);
	}

	/// <summary>
	/// Loops until the buffer is full, since one Read can return fewer bytes; a zero read means the
	/// peer closed.
	/// </summary>
	void Fill(byte[] b) { for (int o = 0, k; o < b.Length; o += k) if ((k = n.Read(b, o, b.Length - o)) <= 0) throw new EndOfStreamException(); }

	void Read()
	{
		try
		{
			var h = new byte[8];
			while (true)
			{
				Fill(h);
				var b = new byte[BE(h, 0)];
				Fill(b);
				// The outer Message is unwrapped here and only its body is kept; decoding it waits
				// until Wait knows the type.
				lock (got) got.Add(new KeyValuePair<int, byte[]>(BE(h, 4), Serializer.Deserialize<Message>(new MemoryStream(b)).body));
			}
		}
		catch (Exception) { }
	}

	// The first message with this id not yet taken, waited for while the client runs.
	public T Wait<T>(int id)
	{
		KeyValuePair<int, byte[]> m = default(KeyValuePair<int, byte[]>);
		// A pair not found comes back as the default, whose Value is null, so the wait goes on.
		ServerFixture.Until(() => { lock (got) { m = got.FirstOrDefault(x => x.Key == id); return m.Value != null; } });
		// The found pair holds the same array, so Remove takes out this entry and leaves any later
		// one with the same id.
		lock (got) got.Remove(m);
		return Serializer.Deserialize<T>(new MemoryStream(m.Value));
	}

	public void Dispose() { c.Close(); }
}
