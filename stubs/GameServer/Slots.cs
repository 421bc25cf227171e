// Stand-in for the game server's slot logic: spins by the project's engines fed through DataManager, mini-games by the config's trigger blocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using DALROVAN.Data;
using DALROVAN.Protocol.slot;

namespace GameServer
{
	public static class Slots
	{
		static readonly object _lock = new object();
		static State _s;
		static User _u;

		static string ConfigFile(State s, string id)
		{
			JsonNode tile = s.Data("lobby")["layout"].AsArray().FirstOrDefault(t => (string)t["id"] == id);
			return tile == null ? null : Path.Combine(s.DataDir, "static", "gd", id + "_" + (int)tile["data_version"]);
		}

		public static JsonNode Config(State s, string id)
		{
			string f = ConfigFile(s, id);
			return f != null && File.Exists(f) ? JsonNode.Parse(File.ReadAllText(f)) : null;
		}

		static bool Read(string id, out byte[] data)
		{
			string f = ConfigFile(_s, id);
			data = f != null && File.Exists(f) ? File.ReadAllBytes(f) : null;
			return data != null;
		}

		static long GameData(string key)
		{
			JsonNode v = _u.ExtraConf[key];
			long n;
			return v != null && long.TryParse(v.ToString(), out n) ? n : -1;
		}

		static int? Param(string key)
		{
			JsonNode gc = _s.Data("lobby")["game_config"];
			if (key == ConfigDataTag.L_max_Multiple) return (int)gc["max_Multiple"];
			if (key == ConfigDataTag.L_free_spins) return (int)gc[_u.VipPoints > 0 ? "vip_free_spins" : "free_spins"];
			return null;
		}

		// The Player and the tests run the client in this process, on the same DataManager: only the thread in With sees this user's store.
		[ThreadStatic] static bool _here;

		// Runs f with DataManager's delegates pointed at this user's server-side store, then puts the host's back.
		static T With<T>(State s, User u, Func<T> f)
		{
			lock (_lock)
			{
				DataManager d = DataManager.Instance;
				var keep = (d.readDataFile, d.getUserChip, d.modifyUserChip, d.getUserExp, d.getGameDataLong, d.setGameDataLong, d.getInterSceneParamInt, d.clearInterSceneParamInt, d.getAsyncParamIntData, d.outputLog);
				_s = s;
				_u = u;
				_here = true;
				d.readDataFile = (string id, out byte[] b) => _here ? Read(id, out b) : keep.readDataFile(id, out b);
				d.getUserChip = () => _here ? _u.Chips : keep.getUserChip();
				d.modifyUserChip = (delta, c) => { if (_here) _u.Chips += delta; else keep.modifyUserChip(delta, c); };
				d.getUserExp = () => _here ? _u.Exp : keep.getUserExp();
				d.getGameDataLong = k => _here ? GameData(k) : keep.getGameDataLong(k);
				d.setGameDataLong = (k, v) => { if (_here) _u.ExtraConf[k] = v; else keep.setGameDataLong(k, v); };
				d.getInterSceneParamInt = k => _here ? Param(k) : keep.getInterSceneParamInt(k);
				d.clearInterSceneParamInt = k => { if (_here) _u.ExtraConf.Remove(k); else keep.clearInterSceneParamInt(k); };
				d.getAsyncParamIntData = (k, cb) => { if (_here) cb(null); else keep.getAsyncParamIntData(k, cb); };
				d.outputLog = m => { if (_here) Console.WriteLine(m); else keep.outputLog(m); };
				try { return f(); }
				finally
				{
					_here = false;
					(d.readDataFile, d.getUserChip, d.modifyUserChip, d.getUserExp, d.getGameDataLong, d.setGameDataLong, d.getInterSceneParamInt, d.clearInterSceneParamInt, d.getAsyncParamIntData, d.outputLog) = keep;
				}
			}
		}

		public static SlotEngine Engine(State s, User u, string id)
		{
			SlotEngine e;
			if (u.Engines.TryGetValue(id, out e)) return e;
			JsonNode conf = Config(s, id);
			Type t = conf == null ? null : typeof(SlotEngine).Assembly.GetType("DALROVAN.Data." + (string)conf["name"] + "SlotEngine");
			if (t == null) return null;
			SlotEngine engine = (SlotEngine)Activator.CreateInstance(t);
			if (!With(s, u, engine.Initialize)) return null;
			u.Engines[id] = engine;
			return engine;
		}

		// Spins u's current machine; chips move on u: the bet out, line and mini-game wins in.
		public static SlotSpinAck Spin(State s, User u, int betLines, int betUnit, out long win)
		{
			win = 0;
			var ack = new SlotSpinAck { matrix = "", longWins = "[]" };
			// SlotBase takes an empty matrix as a failed spin before it looks at result 208, so 208 carries "[]".
			SlotEngine engine = u.Game == null ? null : Engine(s, u, u.Game);
			if (engine == null || betLines <= 0 || betUnit <= 0) { ack.result = 1; return ack; }
			int free;
			u.FreeSpins.TryGetValue(u.Game, out free);
			if (free == 0 && u.Chips < (long)betLines * betUnit) { ack.result = 208; ack.matrix = "[]"; return ack; }
			bool wasFree = free > 0;
			// SlotEngine spins its free reels only while its own count runs, at its kept bet: it gets this user's count and the bet asked (an engine made after a restart kept none).
			if (wasFree)
				foreach (var f in new[] { ("_freeSpinsRemaining", free), ("_betUnit", betUnit), ("_betPaylines", betLines) })
					typeof(SlotEngine).GetField(f.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(engine, f.Item2);
			ISpinResult r = With(s, u, () => engine.Spin(betUnit, betLines, wasFree));
			int pay = wasFree ? 0 : r.PayToken;
			u.Chips -= pay;
			if (wasFree) free--;
			JsonNode conf = Config(s, u.Game);
			long mini = r.TotalMiniGamePayout;
			MiniGames.Play(conf, r, u, engine, ack, ref free, ref mini);
			u.FreeSpins[u.Game] = free;
			short[,] mx = r.Matrix;
			ack.matrix = JsonSerializer.Serialize(Enumerable.Range(0, mx.GetLength(0)).Select(i => Enumerable.Range(0, mx.GetLength(1)).Select(j => mx[i, j])));
			ack.longWins = JsonSerializer.Serialize(r.LineWins);
			ack.bonusPayout = r.BonusPayout;
			ack.isFreeSpin = wasFree;
			// BonusFreeGame (result 2) adds its BonusPayout to the spin's count itself, so the count leaves that award out.
			ack.freeSpinRemaining = free - ack.gameResults.Where(g => g.resultId == 2).Sum(g => g.bonusPayout);
			ack.payToken = pay;
			ack.presentSpinRemaining = r.PresentSpinRemaining;
			ack.totalLinePayout = r.TotalLinePayout;
			ack.totalMiniGamePayout = mini;
			win = r.TotalLinePayout + mini;
			return ack;
		}
	}
}
