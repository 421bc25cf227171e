// Stand-in for the game server's HTTP API (the routes WebServiceClient calls) and its static files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public class Http
	{
		readonly State _s;
		readonly HttpListener _l = new HttpListener();

		public Http(State s, string host, int port)
		{
			_s = s;
			_l.Prefixes.Add("http://" + host + ":" + port + "/");
			_l.Start();
			Task.Run(Loop);
		}

		public void Stop() { _l.Close(); }

		async Task Loop()
		{
			while (_l.IsListening)
			{
				HttpListenerContext c;
				try { c = await _l.GetContextAsync(); } catch { return; }
				_ = Task.Run(() => Serve(c));
			}
		}

		void Serve(HttpListenerContext c)
		{
			int status = 200;
			string body;
			try
			{
				var q = c.Request.QueryString;
				var form = new Dictionary<string, string>();
				if (c.Request.HasEntityBody)
					foreach (string kv in new StreamReader(c.Request.InputStream).ReadToEnd().Split('&'))
					{
						int i = kv.IndexOf('=');
						if (i > 0) form[WebUtility.UrlDecode(kv.Substring(0, i))] = WebUtility.UrlDecode(kv.Substring(i + 1));
					}
				body = Route(c, c.Request.Url.AbsolutePath, q, form, ref status);
			}
			catch (Exception e)
			{
				status = 500;
				body = Err(500, e.Message);
			}
			if (body == null) return;
			byte[] b = Encoding.UTF8.GetBytes(body);
			c.Response.StatusCode = status;
			c.Response.ContentType = "application/json";
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		}

		static string Ok(object data) { return JsonSerializer.Serialize(new { code = 0, data = data }); }
		static string Err(int code, string msg) { return JsonSerializer.Serialize(new { code = code, message = msg }); }
		static string Get(Dictionary<string, string> f, string k) { string v; return f.TryGetValue(k, out v) ? v : null; }

		User Cookie(HttpListenerRequest r)
		{
			var d = new Dictionary<string, string>();
			foreach (string p in (r.Headers["Cookie"] ?? "").Split(';'))
			{
				int i = p.IndexOf('=');
				if (i > 0) d[p.Substring(0, i).Trim()] = p.Substring(i + 1).Trim();
			}
			return _s.Auth(Get(d, "uid"), Get(d, "skey"));
		}

		JsonNode Newer(string name, string clientVer)
		{
			JsonNode d = _s.Data(name);
			return (string)d["ver"] == clientVer ? new JsonObject() : d;
		}

		string Route(HttpListenerContext c, string path, System.Collections.Specialized.NameValueCollection q, Dictionary<string, string> f, ref int status)
		{
			if (path.StartsWith("/static/"))
			{
				string file = Path.GetFullPath(Path.Combine(_s.DataDir, path.Substring(1)));
				// Pictures (faces, gift backgrounds) that have no file are blank ones, as missing art is.
				bool picture = path.StartsWith("/static/face/") || path.StartsWith("/static/pic/");
				if (!file.StartsWith(Path.GetFullPath(_s.DataDir)) || !File.Exists(file) && !picture) { status = 404; return Err(404, "not found"); }
				byte[] b = File.Exists(file) ? File.ReadAllBytes(file) : new UnityEngine.Texture2D(1, 1).EncodeToPNG();
				c.Response.ContentType = "application/octet-stream";
				c.Response.ContentLength64 = b.Length;
				// A machine's bundle comes at a phone network's pace, in five pieces over about a second and a half.
				int piece = path.StartsWith("/static/gab") ? Math.Max(1, (b.Length + 4) / 5) : Math.Max(1, b.Length);
				for (int at = 0; at < b.Length; at += piece)
				{
					if (piece < b.Length) System.Threading.Thread.Sleep(300);
					c.Response.OutputStream.Write(b, at, Math.Min(piece, b.Length - at));
					c.Response.OutputStream.Flush();
				}
				c.Response.Close();
				return null;
			}
			switch (path)
			{
				case "/api/version/check": return Ok(null);
				case "/api/user/login": return Login(c, f);
				case "/api/lobby":
				{
					// A gift's background picture is an address on this server.
					JsonNode l = _s.Data("lobby");
					foreach (JsonNode g in l["gifts_config"].AsArray()) g["image"] = "http://" + c.Request.Url.Authority + "/static/pic/gift" + g["id"] + ".png";
					return Ok(l);
				}
				case "/api/shop": return Ok(_s.Data("shop"));
				case "/api/achievement": return Ok(Newer("achievements", q["clientVer"]));
				case "/api/vipconf": return Ok(Newer("vip", q["clientVer"]));
				case "/api/daily7": return _s.Data("daily7").ToJsonString();
				case "/api/task_purchase_cfg":
				{
					JsonNode t = _s.Data("tasks");
					return Ok(new JsonObject { ["starttime"] = (string)t["starttime"], ["endtime"] = (string)t["endtime"], ["tasks"] = t["tasks"].DeepClone() });
				}
				case "/api/shop/verify": return Err(1, "purchase not verified");
				case "/api/report": Log("report " + Get(f, "type") + " " + Get(f, "data")); return Ok(new { });
				case "/api/vipPointsRank": return Ok(new { items = Rank(x => x.vip).Select(x => new { fbName = x.name, vipPoints = x.vip, shortId = x.id, picID = x.pic }) });
				case "/api/monthlyRank":
				case "/api/weeklyRank": return Ok(new { items = Rank(x => x.chips).Select(x => new { fbName = x.name, chips = x.chips, shortId = x.id, picID = x.pic }) });
				case "/api/dailyWinRank": return Ok(Rank(x => x.win).Select(x => new { userId = x.id, dailyWins = x.win, nickname = x.name, picID = x.pic }));
			}
			User u = Cookie(c.Request);
			if (path.StartsWith("/api/") && u == null) return Err(101, "invalid user");
			lock (_s.Lock)
			{
				switch (path)
				{
					case "/api/user/update": return Update(u, Get(f, "data"));
					case "/api/chips/getfree":
					{
						JsonNode conf = _s.Data("lobby")["free_chip_conf"];
						if (DateTime.UtcNow < u.LastClaimFree.AddMinutes((int)conf["interval_min"])) return Err(3, "not yet");
						u.LastClaimFree = DateTime.UtcNow;
						u.Chips += (int)conf["amount"];
						return Ok(new { chips = u.Chips });
					}
					case "/api/user/connect":
						if (string.IsNullOrEmpty(Get(f, "fbId"))) return Err(1, "no facebook id");
						if (!u.FbConnected) u.Chips += (int)_s.Data("lobby")["social_connect_conf"]["reward"];
						u.FbConnected = true;
						u.FbId = Get(f, "fbId");
						return Ok(null);
					case "/api/user/logstat": Log("stat " + u.Uid + " " + Get(f, "data")); return Ok(new { });
					case "/api/user/updach":
						foreach (JsonNode a in JsonNode.Parse(Get(f, "newAchieve") ?? "[]").AsArray())
						{
							JsonNode old = u.Achievements.FirstOrDefault(x => x["achid"].ToString() == a["achid"].ToString());
							if (old != null) u.Achievements.Remove(old);
							u.Achievements.Add(a.DeepClone());
						}
						return Ok(new { });
					case "/api/user/updvip": u.VipPoints = int.Parse(Get(f, "pts") ?? "0"); return Ok(new { });
					case "/api/user/chkinv":
						string code = Get(f, "code");
						if (code == u.InviteCode || !_s.Users.Values.Any(x => x.InviteCode == code)) { status = 400; return Err(2, "bad invite code"); }
						u.InviteBy = code;
						return Ok(new { });
					case "/api/user/setprofile":
						u.Name = Get(f, "userName") ?? u.Name;
						u.Gender = Get(f, "gender") ?? u.Gender;
						int n;
						if (int.TryParse(Get(f, "age"), out n)) u.Age = n;
						if (int.TryParse(Get(f, "picID"), out n)) u.PicID = n;
						return Ok(new { });
					case "/api/task_purchase_progress":
					{
						if (Get(f, "uid") != u.Uid) return Err(1, "uid does not match the session");
						// The day in progress is the first one not yet paid; no purchase is verified here, so nothing is paid toward it.
						return Ok(_s.Data("tasks")["tasks"].AsArray().Select((t, i) => {
							int[] st = t["day"].AsArray().Select((d, j) => u.Tasks.GetValueOrDefault(i + "_" + j)).ToArray();
							int cur = Array.IndexOf(st, 0);
							return new { cnt_idx = cur < 0 ? st.Length - 1 : cur, cnt_accu = 0, cond_accu = (double)t["cond_accu"], day = st.Select((x, j) => new { idx = j, st = x }) };
						}).ToList());
					}
					case "/api/task_purchase_recv":
					{
						int bonus = 0;
						foreach (JsonNode id in JsonNode.Parse(Get(f, "task_ids") ?? "[]").AsArray())
						{
							string key = id["class_idx"] + "_" + id["day_idx"];
							if (u.Tasks.GetValueOrDefault(key) != 1) continue;
							u.Tasks[key] = 2;
							bonus += (int)_s.Data("tasks")["tasks"][(int)id["class_idx"]]["day"][(int)id["day_idx"]]["bonus"];
						}
						return bonus > 0 ? Ok(new { bonus = bonus }) : Ok(new { });
					}
				}
				if (path.StartsWith("/api/shop/special/"))
				{
					JsonNode all = _s.Data("promos");
					JsonNode p = all[path.Substring(18)] ?? all["default"];
					if (p == null) return Err(1, "no promo");
					return Ok(new { id = (string)p["id"], skuId = (string)p["skuId"], addChip = (int)p["addChip"], freePercent = (string)p["freePercent"],
						expireTime = DateTime.UtcNow.AddMinutes((int)p["minutes"]).ToString("o") });
				}
				if (path.StartsWith("/api/shop/checkclaimfbpay/")) return Ok(new { result = -1 });
			}
			status = 404;
			return Err(404, "not found");
		}

		void Log(string line) { lock (_s.Logs) _s.Logs.Add(line); }

		IEnumerable<(string id, string name, long chips, long vip, long win, int pic)> Rank(Func<(string id, string name, long chips, long vip, long win, int pic), long> key)
		{
			var rows = _s.Data("ranks").AsArray().Select(r => ((string)r["uid"], (string)r["name"], (long)r["chips"], (long)r["vipPoints"], (long)r["dailyWins"], (int)r["picID"])).ToList();
			lock (_s.Lock) rows.AddRange(_s.Users.Values.Select(x => (x.Uid, x.Name, x.Chips, (long)x.VipPoints, x.DailyWin, x.PicID)));
			return rows.OrderByDescending(key).Take(20);
		}

		string Login(HttpListenerContext c, Dictionary<string, string> f)
		{
			bool isNew;
			string fbId = Get(f, "fbId");
			if (!string.IsNullOrEmpty(fbId) && string.IsNullOrEmpty(Get(f, "fbToken"))) return Err(1, "no facebook token");
			User u = _s.Login(Get(f, "deviceId") ?? "", fbId, out isNew);
			if (u.FbId != null && string.IsNullOrEmpty(fbId) && !isNew) return Err(2002, "account bound to facebook");
			c.Response.Headers.Add("Set-Cookie", "uid=" + u.Uid + "; Path=/");
			c.Response.Headers.Add("Set-Cookie", "skey=" + u.Skey + "; Path=/");
			lock (_s.Lock)
				return Ok(new JsonObject {
					["chips"] = u.Chips, ["exp"] = u.Exp, ["lastClaimFreeTime"] = u.LastClaimFree.ToString("o"), ["extraConf"] = u.ExtraConf.DeepClone(),
					["loginStreakDay"] = 1, ["isNewUser"] = isNew, ["vipPoints"] = u.VipPoints, ["name"] = u.Name, ["gender"] = u.Gender,
					["age"] = u.Age, ["picID"] = u.PicID, ["shortId"] = u.Uid, ["inviteCode"] = u.InviteCode, ["inviteBy"] = u.InviteBy,
					["achievements"] = u.Achievements.DeepClone(), ["inbox"] = isNew ? _s.Data("user")["inbox"].DeepClone() : new JsonArray() });
		}

		string Update(User u, string hex)
		{
			byte[] b = Convert.FromHexString(hex ?? "");
			byte[] k = Encoding.UTF8.GetBytes(u.Skey);
			for (int i = 0; i < b.Length; i++) b[i] ^= k[i % k.Length];
			string[] p = Encoding.UTF8.GetString(b).Split(';', 5);
			if (p.Length < 4) return Err(1, "bad data");
			if (u.Seqs.Add(p[1]))
			{
				u.Chips += long.Parse(p[0]);
				u.Exp += long.Parse(p[3]);
				if (p.Length == 5 && p[4].Length > 0) u.ExtraConf = JsonNode.Parse(p[4]).AsObject();
			}
			return Ok(new { chips = u.Chips, exp = u.Exp });
		}
	}
}
