// Stand-in for the game server's mini-game logic: the machine config's trigger blocks give each spin's mini-game results, with the fields their views read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using DALROVAN.Data;
using DALROVAN.Protocol.slot;

namespace GameServer
{
	// Config: a block scatter|bonus|gift|box|prizePot {"count": n | "percent": p, "collect": step, "trigger": name} fires
	// results[name] = [id, type, symbol, full, next] with values from miniGame[name]. With a symbol, "count" counts that
	// symbol on the reels, else the engine's scatter (block scatter) or bonus count; "percent" fires by chance.
	// A counter (persistData key below) grows by "collect" (default 1); at "full" it starts again and fires results[next].
	public static class MiniGames
	{
		static readonly Dictionary<int, string> Counter = new Dictionary<int, string> {
			{ 103, "bonusStar" }, { 154, "FruitFiesta_BoxCount" }, { 203, "Vegas_BoxCount" }, { 303, "percent" }, { 504, "s8_rc" },
			{ 505, "Diamond_KB" }, { 604, "s9_Percent" }, { 605, "s9_Count" }, { 614, "s10_BoxCount" } };
		// The prize pot a counter fills and a later result pays.
		static readonly Dictionary<string, string> Pot = new Dictionary<string, string> { { "s3", "pot" }, { "s8", "Diamond_KBPOT" }, { "s9", "s9_Pot" } };

		static int Pick(JsonArray list, Random rnd)
		{
			if (list == null || list.Count == 0) return 0;
			if (list[0] is JsonArray)
			{
				int r = rnd.Next(list.Sum(x => (int)x[1]));
				foreach (JsonNode x in list)
					if ((r -= (int)x[1]) < 0) return (int)x[0];
			}
			return (int)list[rnd.Next(list.Count)];
		}

		static List<int> Picks(JsonArray list, Random rnd, int n)
		{
			var l = new List<int>();
			for (int i = 0; i < n; i++) l.Add(Pick(list, rnd));
			return l;
		}

		// A symbol counts where the reels show it: of a 5-row matrix, 3-4-5-4-3 rows (SlotDiamond, SlotWitch), of IceFire's 4 rows the first 3, as the views count.
		static readonly int[] Rows = { 3, 4, 5, 4, 3 };

		static int Count(short[,] m, int symbol)
		{
			int n = 0;
			for (int i = 0; i < m.GetLength(0); i++)
				for (int j = 0; j < m.GetLength(1); j++)
					if (i < (m.GetLength(0) < 5 ? 3 : Rows[j]) && PandoraConst.PANDORA_ICON_GET_ID(m[i, j]) == symbol) n++;
			return n;
		}

		static long Get(JsonObject p, string key)
		{
			JsonNode v = p[key];
			return v == null ? 0 : long.Parse(v.ToString());
		}

		// Adds this spin's results to ack. mini gets what the server pays now (TOKEN, DELAYTOKEN, BONUS: as SpinResult.CalculatePayout
		// counts them); the client counts a DELAYTOKENTRUSTC payout and sends it in its chip log (SlotEngine.PlusMyTokens).
		public static void Play(JsonNode conf, ISpinResult r, User u, SlotEngine engine, SlotSpinAck ack, ref int free, ref long mini)
		{
			var rnd = new Random();
			// Prize pots first, as the client plays them before tokens (SlotBase.AddMiniGameResultByType): Witch's one-in-3 empties the bar its pot filled.
			foreach (var b in conf.AsObject().Where(p => p.Key == "scatter" || p.Key == "bonus" || p.Key == "gift" || p.Key == "box" || p.Key == "prizePot")
				.OrderBy(p => (string)conf["results"]?[(string)p.Value["trigger"]]?[1] != "PRIZEPOT").ToList())
			{
				string trig = (string)b.Value["trigger"];
				JsonArray spec = conf["results"]?[trig]?.AsArray();
				if (spec == null) continue;
				int sym = spec.Count > 2 ? (int)spec[2] : 0;
				bool hit = b.Value["percent"] != null ? rnd.Next(100) < (int)b.Value["percent"]
					: (sym > 0 ? Count(r.Matrix, sym) : b.Key == "scatter" ? r.Scatter : r.Bonus) >= (int)b.Value["count"];
				if (hit) Add(conf, trig, b.Value["collect"] == null ? 1 : (int)b.Value["collect"], r, u, engine, ack, rnd, ref free, ref mini);
			}
		}

		static void Add(JsonNode conf, string trig, int step, ISpinResult r, User u, SlotEngine engine, SlotSpinAck ack, Random rnd, ref int free, ref long mini)
		{
			JsonArray spec = conf["results"]?[trig]?.AsArray();
			if (spec == null) return;
			JsonArray list = conf["miniGame"]?[trig]?.AsArray();
			int id = (int)spec[0], bet = r.BetUnit, v = Pick(list, rnd);
			int full = spec.Count > 3 ? (int)spec[3] : 0;
			string next = spec.Count > 4 ? (string)spec[4] : null, game = u.Game;
			var g = new SlotGameResult { name = trig, resultId = id, resultType = (string)spec[1], lineNum = r.BetLines, listData = "null" };
			JsonObject p;
			if (!u.Persist.TryGetValue(game, out p)) u.Persist[game] = p = new JsonObject();
			string potKey;
			Pot.TryGetValue(game, out potKey);
			List<int> picks = null;
			bool fire = false;
			string ck;
			if (Counter.TryGetValue(id, out ck))
			{
				long n = Math.Min(Get(p, ck) + step, full > 0 ? full : long.MaxValue);
				fire = full > 0 && n >= full;
				p[ck] = fire ? 0 : n;
				if (id == 303)
				{
					// Pirate: coins into the pot, the energy bar to its new percent.
					g.totalPayout = v * bet;
					g.multiplier = 1;
					g.bonusPayout = (int)n;
				}
				else if (id == 604)
				{
					g.totalPayout = (int)n;
					p[potKey] = Get(p, potKey) + v * bet;
				}
				else if (id == 154 || id == 614) g.multiplier = (int)n;
				else if (id == 203 || id == 505) g.bonusPayout = (int)n;
				else g.totalPayout = (int)n;
				if (id == 303) p[potKey] = Get(p, potKey) + g.totalPayout;
				if (id == 203 && fire) g.totalPayout = v * bet;
			}
			else switch (id)
			{
				case 2: case 101: case 151: case 301: case 501: case 551: case 601: case 611:
					g.bonusPayout = v;
					free += v;
					break;
				case 201:
					// One multiple per bonus symbol on the reels, each times the bet per line.
					picks = Picks(list, rnd, Math.Max(1, Count(r.Matrix, 11)));
					g.bonusPayout = bet;
					g.totalPayout = picks.Sum() * bet;
					break;
				case 202:
					// Deal or no deal: 20 case multiples; the client's banker offer decides the payout.
					picks = list.Select(x => x is JsonArray ? (int)x[0] : (int)x).OrderBy(x => rnd.Next()).ToList();
					g.bonusPayout = bet;
					break;
				case 451:
					// Classic7: the wheel's segment value, the arrow's multiple ×10, shown as "mult x value x lines". The view's continue
					// rebuilds the value as value / multiple * multiple, so the value is a multiple of it; with the continue's value, within what PlusMyTokens takes.
					do { v = Pick(list, rnd); g.multiplier = Pick(conf["miniGame"]?[trig + "Multiplier"]?.AsArray(), rnd); }
					while (v % g.multiplier != 0 || g.multiplier * v * r.BetLines / 10 + v > engine.Wins._jackpot * bet);
					g.bonusPayout = v;
					g.totalPayout = g.multiplier * v * r.BetLines / 10;
					break;
				case 153: case 613:
					// The wheel's multiple (PandoraConst.wheelPayDegree); each "continue" adds it again on the client.
					g.multiplier = v;
					g.bonusPayout = g.totalPayout = v * bet;
					break;
				case 502:
					// Diamond: coins into the pot; BonusPayout is the pot before.
					g.bonusPayout = (int)Get(p, potKey);
					g.totalPayout = v * bet;
					p[potKey] = g.bonusPayout + g.totalPayout;
					break;
				case 304: case 503:
					g.totalPayout = (int)Get(p, potKey);
					p[potKey] = 0;
					break;
				case 602: case 603:
					// Witch one-in-3: the pot times the picked multiple; the other two are shown. Its return empties the pot and the bar, as the views do.
					picks = Picks(list, rnd, 2);
					g.multiplier = (int)Math.Max(Get(p, potKey), bet);
					g.bonusPayout = v;
					g.totalPayout = g.multiplier * v;
					p[potKey] = 0;
					p[Counter[604]] = 0;
					break;
				case 606:
					// Cells (row << 16 | reel) on the 3-4-5-4-3 reels that turn wild.
					picks = Enumerable.Range(0, Math.Max(1, v)).Select(i => rnd.Next(5)).Distinct().Select(c => rnd.Next(Rows[c]) << 16 | c).ToList();
					break;
				case 302: case 552:
					// Find me: picks revealed in this order, three tries; the largest is the find, Myths pays it times the multiplier.
					picks = Picks(list, rnd, 5).Select(x => x * bet).ToList();
					g.multiplier = id == 552 ? 2 : 1;
					int at = picks.IndexOf(picks.Max());
					g.totalPayout = picks.Take(Math.Min(3, at + 1)).Sum() + (at < 3 ? picks[at] * (g.multiplier - 1) : 0);
					break;
				case 402:
					// Forest: one pick per level, five levels.
					picks = Picks(list, rnd, 5).Select(x => x * bet).ToList();
					g.totalPayout = picks.Sum();
					break;
				default:
					// Pick one (CandyMagic token) or a plain prize (envelopes): the others for show.
					picks = Picks(list, rnd, 2).Select(x => x * bet).ToList();
					g.bonusPayout = g.totalPayout = v * bet;
					break;
			}
			if (picks != null) g.listData = JsonSerializer.Serialize(picks);
			if (g.resultType == "TOKEN" || g.resultType == "DELAYTOKEN" || g.resultType == "BONUS")
			{
				mini += g.totalPayout;
				u.Chips += g.totalPayout;
			}
			ack.gameResults.Add(g);
			if (fire && next != null) Add(conf, next, 1, r, u, engine, ack, rnd, ref free, ref mini);
		}
	}
}
