// Stand-in for the game server's store: users (session, chips, exp, extra conf), slot tables, content files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer
{
	public class User
	{
		public string Uid, Skey, DeviceId, FbId, Name = "", Gender = "0", InviteCode, InviteBy = "";
		public long Chips, Exp, DailyWin;
		public int VipPoints, Age, PicID;
		public DateTime LastClaimFree = DateTime.UtcNow;
		public bool FbConnected;
		public JsonObject ExtraConf = new JsonObject();
		public JsonArray Achievements = new JsonArray();
		public HashSet<string> Seqs = new HashSet<string>(), Friends = new HashSet<string>();
		public string Game;
		[JsonIgnore] public Table Table;
		public int Seat;
		[JsonIgnore] public Tcp.Session Session;
		[JsonIgnore] public Dictionary<string, DALROVAN.Data.SlotEngine> Engines = new Dictionary<string, DALROVAN.Data.SlotEngine>();
		public Dictionary<string, int> FreeSpins = new Dictionary<string, int>();
		public Dictionary<string, JsonObject> Persist = new Dictionary<string, JsonObject>();
		// Sales-promotion task days by "class_day": 1 finished (paid), 2 claimed.
		public Dictionary<string, int> Tasks = new Dictionary<string, int>();
	}

	public class Table
	{
		public int Id;
		public string SlotId;
		public User[] Seats = new User[6];
	}

	public class State
	{
		public readonly object Lock = new object();
		public readonly string DataDir;
		public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
		public readonly List<Table> Tables = new List<Table>();
		public readonly List<string> Logs = new List<string>();
		int _next = 1000;

		public State(string dataDir) { DataDir = dataDir; }

		// The users outlive a restart where a file is named for them (the standalone server and the Player's).
		static readonly JsonSerializerOptions SaveOptions = new JsonSerializerOptions { IncludeFields = true };
		public string SaveFile;

		public void Load(string file)
		{
			SaveFile = file;
			if (!File.Exists(file)) return;
			foreach (User u in JsonSerializer.Deserialize<List<User>>(File.ReadAllText(file), SaveOptions))
			{
				Users[u.Uid] = u;
				_next = Math.Max(_next, int.Parse(u.Uid));
			}
		}

		public void Save()
		{
			if (SaveFile == null) return;
			lock (Lock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
				File.WriteAllText(SaveFile, JsonSerializer.Serialize(Users.Values.ToList(), SaveOptions));
			}
		}

		public JsonNode Data(string name)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, name + ".json")));
		}

		public User Login(string deviceId, string fbId, out bool isNew)
		{
			lock (Lock)
			{
				User u = Users.Values.FirstOrDefault(x => !string.IsNullOrEmpty(fbId) ? x.FbId == fbId : x.DeviceId == deviceId);
				isNew = u == null;
				if (u == null)
				{
					JsonNode t = Data("user");
					u = new User { Uid = (++_next).ToString(), DeviceId = deviceId, FbId = string.IsNullOrEmpty(fbId) ? null : fbId,
						Chips = (long)t["chips"], Exp = (long)t["exp"], VipPoints = (int)t["vipPoints"], Age = (int)t["age"], PicID = (int)t["picID"] };
					u.InviteCode = (100000 + _next).ToString();
					u.LastClaimFree = DateTime.UtcNow.AddDays(-1);
					Users[u.Uid] = u;
				}
				u.Skey = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
				Save();
				return u;
			}
		}

		public User Auth(string uid, string skey)
		{
			lock (Lock)
			{
				User u;
				return uid != null && Users.TryGetValue(uid, out u) && u.Skey == skey ? u : null;
			}
		}

		public Table Join(User u, string slotId)
		{
			Quit(u);
			Table t = Tables.FirstOrDefault(x => x.SlotId == slotId && x.Seats.Any(s => s == null));
			if (t == null)
			{
				t = new Table { Id = Tables.Count + 1, SlotId = slotId };
				Tables.Add(t);
			}
			u.Seat = Array.IndexOf(t.Seats, null);
			t.Seats[u.Seat] = u;
			u.Table = t;
			return t;
		}

		public Table Quit(User u)
		{
			Table t = u.Table;
			if (t != null) t.Seats[u.Seat] = null;
			u.Table = null;
			return t;
		}
	}
}
