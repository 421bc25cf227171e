using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using DALROVAN.Protocol.slot;
using UnityEngine;
using DALROVAN.Data;

// A machine entered from the lobby against a server stand-in whose data is a copy: a test rewrites the machine's
// trigger blocks so that the next spin brings the mini-game it plays.
public class MiniGameScene : IDisposable
{
	public readonly GameServer.Server Srv;
	readonly string data;
	public string Game;
	public const string Root = "UI Root/";
	public const string Bottom = "UI Root/mainCamera/Bottom/";

	public MiniGameScene()
	{
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "minigame-tests-" + Guid.NewGuid().ToString("N"));
		data = Path.Combine(EngineHost.DataPath, "server");
		ServerFixture.Copy(Path.Combine(EngineHost.Root, "stubs/GameServer/data"), data);
		Srv = new GameServer.Server(data);
		ServerFixture.Serve(Srv);
		EngineHost.LoadScene("Loading");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && Label("topUI/btnCollection/tokenCountLabel") != "" && HitMillionsCasinoSDK._isVerifyOK);
	}

	public void Dispose() { ServerFixture.Stop(Srv); }

	// The client's report of its chips and exp (the chip log and its total), as the kept DataStoreAgent sends it.
	public static void Flush()
	{
		DataStoreAgent ds = DataStoreAgent.Instance();
		bool flushed = false;
		ServerFixture.Until(() => { if (!flushed) ds.FlushLocalLogToServer(ds.getUserChip(), ds.getUserExp(), (ok, c, e) => flushed = true); return flushed; });
	}

	static string Here([CallerFilePath] string f = "") { return f; }

	public GameServer.User User { get { return Srv.State.Users[DataStoreAgent.Instance().Uid]; } }

	// Enters the machine from its lobby tile: a player of a level that opens every machine, the bundle downloaded first where it is not built in.
	public void Enter(string id, string scene)
	{
		Game = id;
		if (User.Exp < 30000)
		{
			User.Exp = 30000;
			HitMillionsCasinoSDK.CloseSocket();
			EngineHost.LoadScene("Loading");
			ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && HitMillionsCasinoSDK._isVerifyOK && DataStoreAgent.Instance().IsGameDataCached(id, 1));
		}
		EngineHost.Click(Root + "menuView/Widget/" + id + "/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == scene || DataStoreAgent.Instance().IsGameAssetBundleCached(id, 1));
		EngineHost.RunFor(2);
		if (EngineHost.SceneName != scene) EngineHost.Click(Root + "menuView/Widget/" + id + "/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == scene && HitMillionsCasinoSDK._isInitGameOK && HitMillionsCasinoSDK._isSocketConnect);
		EngineHost.RunFor(2);
	}

	// Hands one result to the scene's views through MiniGameController, as SlotBase does after a spin; true once a view hands back.
	public static Func<bool> Play(int id, MiniGameResultType type, int bonus = 0, int total = 0, int multiplier = 0, params int[] list)
	{
		bool done = false;
		var r = new MiniGameResult { ResultId = id, ResultType = type, BonusPayout = bonus, TotalPayout = total, Multiplier = multiplier, LineNum = 10, ListData = new System.Collections.Generic.List<int>(list) };
		MiniGameController.Instance.ProcessMiniGame(new IMiniGameResult[] { r }, () => done = true);
		return () => done;
	}

	// The visible tile at a reel and row (0 = top) of a 3x5 machine, as the views read it.
	public static void Tile(int reel, int row, int tile) { SlotBase.Inst._reelArray[reel].items[2 + row].SetTileType(tile); }

	// The machine's config with only these trigger blocks (e.g. {"scatter": {"percent": 100, "trigger": "freePlay"}}) and these value lists.
	public void Trigger(string blocks, string values = null)
	{
		string f = Path.Combine(data, "static", "gd", Game + "_1");
		JsonObject c = JsonNode.Parse(File.ReadAllText(f)).AsObject();
		foreach (string k in new[] { "scatter", "bonus", "gift", "box", "prizePot" }) c.Remove(k);
		foreach (var p in JsonNode.Parse(blocks).AsObject()) c[p.Key] = p.Value.DeepClone();
		if (values != null) foreach (var p in JsonNode.Parse(values).AsObject()) c["miniGame"][p.Key] = p.Value.DeepClone();
		File.WriteAllText(f, c.ToJsonString());
	}

	public SlotSpinAck Spin()
	{
		SlotProtoHandler.ClearSlotSpinData();
		EngineHost.Click(Bottom + "BtnSpin");
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);
		return SlotProtoHandler._spinAck;
	}

	// True when the spin cycle has handed back to the reels: input open again.
	public static bool Idle()
	{
		object d = typeof(SlotBase).GetField("_slotData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SlotBase.Inst);
		return (bool)d.GetType().GetField("isInput").GetValue(d);
	}

	// Input closed as during a spin's mini-games, so the spin button reaches only the wheel.
	public static void Busy()
	{
		object d = typeof(SlotBase).GetField("_slotData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SlotBase.Inst);
		d.GetType().GetField("isInput").SetValue(d, false);
	}

	public static GameObject Find(string path) { return EngineHost.Find(Root + path); }
	public static bool Shown(string path) { GameObject g = Find(path); return g != null && g.activeInHierarchy; }
	public static string Label(string path) { return Find(path).GetComponent<UILabel>().text; }
	public static void Click(string path) { EngineHost.Click(Root + path); }
	public static long Cash() { return long.Parse(Label("mainCamera/Bottom/MyInfo/MyCashLabel").Replace(",", "")); }
}
