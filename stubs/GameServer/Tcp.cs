// Stand-in for the game server's socket: SocketClient's frames (BE length, BE msgId, Message{head, body}) and the session, table, chat and friend messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ProtoBuf;
using DALROVAN.Protocol;
using DALROVAN.Protocol.connect;
using DALROVAN.Protocol.slot;
using DALROVAN.Protocol.sysmsg;
using DALROVAN.Protocol.friend;
using Chat = DALROVAN.Protocol.chat;

namespace GameServer
{
	public class Tcp
	{
		public const int TableChat = 164;
		readonly State _s;
		readonly TcpListener _l;
		readonly List<Session> _sessions = new List<Session>();

		public Tcp(State s, string host, int port)
		{
			_s = s;
			_l = new TcpListener(IPAddress.Parse(host), port);
			_l.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			_l.Stop();
			lock (_sessions) foreach (Session x in _sessions.ToList()) x.Close();
		}

		async Task Loop()
		{
			while (true)
			{
				TcpClient c;
				try { c = await _l.AcceptTcpClientAsync(); } catch { return; }
				var x = new Session(this, c);
				lock (_sessions) _sessions.Add(x);
				_ = Task.Run(x.Run);
			}
		}

		public class Session
		{
			readonly Tcp _t;
			readonly TcpClient _c;
			readonly NetworkStream _n;
			int _seq = 1;
			public User User;

			public Session(Tcp t, TcpClient c) { _t = t; _c = c; _n = c.GetStream(); }

			public void Close() { _c.Close(); }

			static int BE(byte[] b, int o) { return b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]; }

			void ReadAll(byte[] b)
			{
				for (int o = 0, n; o < b.Length; o += n)
					if ((n = _n.Read(b, o, b.Length - o)) <= 0) throw new EndOfStreamException();
			}

			public void Run()
			{
				try
				{
					var h = new byte[8];
					while (true)
					{
						ReadAll(h);
						var b = new byte[BE(h, 0)];
						ReadAll(b);
						try
						{
							Message m = Serializer.Deserialize<Message>(new MemoryStream(b));
							lock (_t._s.Lock) _t.Handle(this, BE(h, 4), new MemoryStream(m.body ?? new byte[0]));
						}
						catch (Exception e) { Console.WriteLine("message " + BE(h, 4) + ": " + e.Message); }
					}
				}
				catch (IOException) { }
				catch (ObjectDisposedException) { }
				lock (_t._s.Lock)
				{
					if (User != null && User.Session == this)
					{
						_t.QuitTable(User);
						User.Session = null;
					}
				}
				lock (_t._sessions) _t._sessions.Remove(this);
				_c.Close();
			}

			public void Send(int id, object msg)
			{
				var body = new MemoryStream();
				Serializer.NonGeneric.Serialize(body, msg);
				var frame = new MemoryStream();
				Serializer.Serialize(frame, new Message { head = new Head { version = 1, sequence = _seq++ }, body = body.ToArray() });
				byte[] f = frame.ToArray();
				var o = new byte[8 + f.Length];
				BitConverter.GetBytes(IPAddress.HostToNetworkOrder(f.Length)).CopyTo(o, 0);
				BitConverter.GetBytes(IPAddress.HostToNetworkOrder(id)).CopyTo(o, 4);
				f.CopyTo(o, 8);
				try { lock (this) _n.Write(o, 0, o.Length); } catch (Exception) { }
			}
		}

		static PlayerInfo Info(User u)
		{
			return new PlayerInfo { userId = u.Uid, nickname = u.Name, avatarType = 0, avatarId = u.PicID.ToString(), chips = u.Chips, exp = u.Exp, vipPoints = u.VipPoints, seatno = u.Seat, picID = u.PicID };
		}

		static void ToTable(User u, int id, object msg)
		{
			if (u.Table != null)
				foreach (User o in u.Table.Seats)
					if (o != null && o != u && o.Session != null) o.Session.Send(id, msg);
		}

		void QuitTable(User u)
		{
			if (u.Table == null) return;
			ToTable(u, 162, new SlotQuitTableNtf { seatno = u.Seat });
			_s.Quit(u);
		}

		User Online(string uid)
		{
			User u;
			return uid != null && _s.Users.TryGetValue(uid, out u) && u.Session != null ? u : null;
		}

		void Friend(Session x, int id, string dst, int msgType)
		{
			User d = Online(dst);
			x.Send(id + 1, id == 1103 ? new FriendInviteAck { result = d == null ? 101 : 0 } : id == 1105 ? new FriendAcceptAck { result = d == null ? 101 : 0 }
				: id == 1107 ? (object)new FriendRefuseAck { result = d == null ? 101 : 0 } : new FriendRemoveAck { result = 0 });
			if (id == 1105) { x.User.Friends.Add(dst); if (d != null) d.Friends.Add(x.User.Uid); }
			if (id == 1111) { x.User.Friends.Remove(dst); if (d != null) d.Friends.Remove(x.User.Uid); }
			if (d != null) d.Session.Send(1141, new FriendMessageNtf { info = new FriendMsgInfo { userId = x.User.Uid, nickname = x.User.Name, msgType = msgType } });
		}

		void Handle(Session x, int id, MemoryStream body)
		{
			User u = x.User;
			if (id == 11)
			{
				var q = Serializer.Deserialize<VerifyReq>(body);
				u = _s.Auth(q.userId, q.sessionKey);
				if (u != null && u.Session != null && u.Session != x) { QuitTable(u); u.Session.Close(); }
				x.User = u;
				if (u != null) u.Session = x;
				x.Send(12, new VerifyAck { result = u == null ? 101 : 0 });
				string popup = u == null ? null : (string)_s.Data("user")["popup"];
				if (popup != null) x.Send(1052, new SysPopupMessageNtf { msg = popup });
				return;
			}
			if (id == 10) return;
			if (u == null)
			{
				if (id % 2 == 1 && id != TableChat) x.Send(id + 1, new VerifyAck { result = 101 });
				return;
			}
			switch (id)
			{
				case 17:
					x.Send(18, new InitAppAck { result = 0 });
					break;
				case 13:
					var ig = Serializer.Deserialize<InitGameReq>(body);
					bool ok = ig.type == "slot" && Slots.Engine(_s, u, ig.name) != null;
					if (ok) u.Game = ig.name;
					x.Send(14, new InitGameAck { result = ok ? 0 : 103 });
					break;
				case 101:
					var jq = Serializer.Deserialize<SlotJoinTableReq>(body);
					if (Slots.Config(_s, jq.slotId) == null) { x.Send(102, new SlotJoinTableAck { result = 102 }); break; }
					QuitTable(u);
					Table t = _s.Join(u, jq.slotId);
					u.Game = jq.slotId;
					var ack = new SlotJoinTableAck { result = 0, tableId = t.Id, seatno = u.Seat };
					ack.players.AddRange(t.Seats.Where(o => o != null).Select(Info));
					x.Send(102, ack);
					ToTable(u, 161, new SlotJoinTableNtf { tableId = t.Id, player = Info(u) });
					break;
				case 103:
					QuitTable(u);
					x.Send(104, new SlotQuitTableAck { result = 0 });
					break;
				case 105:
					var gq = Serializer.Deserialize<SlotGetDataReq>(body);
					JsonObject p;
					x.Send(106, new SlotGetDataAck { result = 0, persistData = u.Persist.TryGetValue(gq.slotId ?? "", out p) ? p.ToJsonString() : "{}" });
					break;
				case 107:
					var sq = Serializer.Deserialize<SlotSpinReq>(body);
					long win;
					SlotSpinAck sa = Slots.Spin(_s, u, sq.betLines, sq.betUnit, out win);
					x.Send(108, sa);
					if (sa.result != 0) break;
					u.DailyWin += win;
					if (u.Table != null) ToTable(u, 163, new SlotSpinResultNtf { tableId = u.Table.Id, seatno = u.Seat, betChips = sa.payToken, winChips = win });
					if (win > 0 && win >= (long)sq.betUnit * Slots.Engine(_s, u, u.Game).Wins._big)
						lock (_sessions) foreach (Session o in _sessions) o.Send(1051, new SysUserWinLargeChipsNtf { nickname = u.Name, winchips = win, gamename = u.Game });
					break;
				case TableChat:
					var tc = Serializer.Deserialize<TableChatNtf>(body);
					if (tc.chatInfo != null)
						ToTable(u, 1020, new Chat.ChatPublicNtf { fromUserId = u.Uid, chatInfo = new Chat.ChatInfo { type = tc.chatInfo.type, content = tc.chatInfo.content } });
					break;
				case 1001:
					var pq = Serializer.Deserialize<Chat.ChatPrivateReq>(body);
					User to = Online(pq.toUserId);
					x.Send(1002, new Chat.ChatPrivateAck { result = to == null ? 101 : 0 });
					if (to != null) to.Session.Send(1010, new Chat.ChatPrivateNtf { fromUserId = u.Uid, chatInfo = pq.chatInfo });
					break;
				case 1101:
					var fs = Serializer.Deserialize<FriendSearchReq>(body);
					User f;
					x.Send(1102, _s.Users.TryGetValue(fs.dstUserId ?? "", out f) ? new FriendSearchAck { result = 0, user = new FriendUser { userId = f.Uid, nickname = f.Name, online = f.Session != null } } : new FriendSearchAck { result = 101 });
					break;
				case 1109:
					x.Send(1110, new FriendListAck { result = 0 });
					break;
				case 1103:
				case 1105:
				case 1107:
				case 1111:
					var fq = Serializer.Deserialize<FriendInviteReq>(body);
					Friend(x, id, fq.dstUserId, (id - 1101) / 2);
					break;
			}
		}
	}
}
