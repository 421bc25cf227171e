/*
 * Drives the lobby's social features and the table's player features against a local game server.
 * Each test gets a unique data folder and a server started by the constructor, then waits in the
 * lobby for the client to verify. Peer supplies a second player on the same server, so messages
 * the client sends can be read and others sent back. Start reloads from the Loading scene whenever
 * a test needs the client to read its state afresh. The last test replaces the server with one
 * built on rewritten reels.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DALROVAN.Protocol.sysmsg;
using DALROVAN.Protocol.friend;
using DALROVAN.Protocol.connect;
using DALROVAN.Protocol.slot;
using Chat = DALROVAN.Protocol.chat;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// Facebook, invites, codes, messages and notices from the lobby, against the Facebook and server stand-ins.
[Collection("lobby")]
public class SocialTests : IDisposable
{
	/// <summary>
	/// Not readonly: the share test stops this server and swaps in one built from its own data
	/// copy.
	/// </summary>
	GameServer.Server srv = new GameServer.Server();

	public SocialTests()
	{
		EngineHost.Root = Path.GetFullPath(Path.Combine(Here(), "../../../.."));
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "social-tests-" + Guid.NewGuid().ToString("N"));
		ServerFixture.Serve(srv);
		Start();
	}

	public void Dispose() { ServerFixture.Stop(srv); }

	static string Here([CallerFilePath] string f = "") { return f; }

	static void Start()
	{
		EngineHost.LoadScene("Loading");
		ServerFixture.Until(() => EngineHost.SceneName == "Lobby" && HitMillionsCasinoSDK._isVerifyOK);
		// A short run after verification lets the lobby's widgets finish building.
		EngineHost.RunFor(0.2f);
	}

	static GameObject Find(string path) { return EngineHost.Find("UI Root/" + path); }
	static string Label(string path) { return Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// The client's own balance, not the server's record.
	/// </summary>
	static long Chips { get { return DataStoreAgent.Instance().getUserChip(); } }
	GameServer.User User { get { return srv.State.Users[DataStoreAgent.Instance().Uid]; } }

	void Connect()
	{
		EngineHost.Click("UI Root/social/facebook");
		// The tile's sprite changes to "friends" once connected, which marks the end of the
		// connect.
		ServerFixture.Until(() => Find("social/facebook").GetComponent<UISprite>().spriteName == "friends");
	}

	[Fact]
	public void FacebookConnectsFromTheSocialTileWithRewardNameAndPicture()
	{
		long before = Chips;
		Connect();
		Assert.True(User.FbConnected);
		Assert.Equal("1001", User.FbId);
		Assert.Equal(before + 5000, Chips);
		ServerFixture.Until(() => Find("xiaui/MyInfo/head").GetComponent<UITexture>().mainTexture != null);
		Assert.Equal("Local Player", Label("xiaui/MyInfo/name"));
		Assert.Equal(1, LocalStorageHelper.GetMiscIntConf("last_user_use_fb"));
		// Restarting must show the tile as connected again.
		Start();
		Assert.Equal("friends", Find("social/facebook").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void FriendsScreenInvitesOneThenAll()
	{
		long before = Chips;
		EngineHost.Click("UI Root/social/friends");
		ServerFixture.Until(() => Find("friendsUI/dlg/view/2") != null);
		Assert.Equal("Cleo", Label("friendsUI/dlg/view/2/name"));
		EngineHost.Click("UI Root/friendsUI/dlg/view/1/btnInvite");
		// One invite pays 200, and inviting all brings the total to 800.
		Assert.Equal(before + 200, Chips);
		EngineHost.Click("UI Root/friendsUI/dlg/btnInviteAll");
		Assert.Equal(before + 800, Chips);
		Assert.Equal(1, LocalStorageHelper.GetMiscIntConf("invite_all"));
		EngineHost.Click("UI Root/friendsUI/dlg/close");
		EngineHost.RunFor(0.5f);
		EngineHost.Click("UI Root/social/friends");
		ServerFixture.Until(() => Find("friendsUI/dlg/view/2") != null);
		// On reopening, the friend already invited has no invite button and the other still has
		// one.
		Assert.False(Find("friendsUI/dlg/view/1/btnInvite").activeSelf);
		Assert.True(Find("friendsUI/dlg/view/2/btnInvite").activeSelf);
		// The dialog invite stores no allowance where none is set; a spent one answers once and pays nothing.
		int answers = 0;
		DALROVANSocialKitFacebook.Inst().InteractiveInvite(r => answers++);
		Assert.Null(LocalStorageHelper.GetMiscIntConf("max_invite_times"));
		LocalStorageHelper.UpdateMiscIntConf("max_invite_times", 0);
		long paid = Chips;
		DALROVANSocialKitFacebook.Inst().InteractiveInvite(r => answers++);
		Assert.Equal(paid, Chips);
		// With the allowance set to 0, the second call pays nothing but still answers, making two
		// answers in all.
		Assert.Equal(2, answers);
	}

	[Fact]
	public void SettingsInviteSendsTheRequestWhenAlreadyConnected()
	{
		Connect();
		EngineHost.Click("UI Root/topUI/btnSetting");
		EngineHost.RunFor(0.1f);
		EngineHost.Click("UI Root/settingUI/dlg/invite");
		EngineHost.RunFor(1);
		Assert.Null(Find("settingUI"));
	}

	[Fact]
	public void InviteCodePaysOnceAndHidesItsButtonAfter()
	{
		// A second user whose code is the valid one that the test enters later.
		lock (srv.State.Lock) srv.State.Users["9"] = new GameServer.User { Uid = "9", Skey = "k", DeviceId = "other", InviteCode = "109999" };
		Connect();
		EngineHost.Click("UI Root/social/facebook");
		EngineHost.RunFor(0.1f);
		string dlg = "inviteFriends(Clone)/Dlg/";
		Assert.Equal(User.InviteCode, Label(dlg + "inviteCodeLabel/codeLabel"));
		long before = Chips;
		EngineHost.Click("UI Root/" + dlg + "activeCodeBtn");
		Assert.True(TouchScreenKeyboard.Type("999999"));
		EngineHost.RunFor(0.1f);
		// Real time passes between frames, so the reply to the wrong code has a chance to arrive
		// before the balance is checked.
		System.Threading.Thread.Sleep(500);
		EngineHost.RunFor(0.1f);
		Assert.Equal(before, Chips);
		EngineHost.Click("UI Root/" + dlg + "activeCodeBtn");
		Assert.True(TouchScreenKeyboard.Type("109999"));
		ServerFixture.Until(() => Chips == before + 4000);
		Assert.Equal("109999", User.InviteBy);
		EngineHost.Click("UI Root/" + dlg + "close");
		EngineHost.RunFor(0.1f);
		EngineHost.Click("UI Root/social/facebook");
		EngineHost.RunFor(0.1f);
		// Once a code has been accepted, the button stays hidden when the dialog opens again.
		Assert.False(Find(dlg + "activeCodeBtn").activeSelf);
	}

	/// <summary>
	/// Paths under UI Root of the message box and of its item grid.
	/// </summary>
	static string Msgs = "MessageBoxPrefab_new(Clone)/MessageBox/";
	static string Items = Msgs + "MessageItemsRoot/UIGrid/";

	static void OpenMessages()
	{
		EngineHost.Click("UI Root/social/message");
		EngineHost.RunFor(0.1f);
	}

	static void CloseMessages()
	{
		EngineHost.Click("UI Root/" + Msgs + "close");
		EngineHost.RunFor(0.1f);
	}

	[Fact]
	public void GiftCodeGivesAMessageWorthThirtyThousand()
	{
		EngineHost.Click("UI Root/social/giftCode");
		Assert.True(TouchScreenKeyboard.Type("hitmillionscasino"));
		EngineHost.RunFor(0.1f);
		Assert.False(Find("social/giftCode").activeSelf);
		OpenMessages();
		// Single throws unless exactly one message has the id "giftcode".
		MessageItemLogic gift = Find(Items).GetComponentsInChildren<MessageItemLogic>().Single(m => m._messageData.msg_id == "giftcode");
		long before = Chips;
		gift.ButtonClick();
		Assert.Equal(before + 30000, Chips);
	}

	[Fact]
	public void MessagesClaimCoinsAndSpinsThenWelcomeWhenNoneLeft()
	{
		Connect();
		// After connecting, this call is what brings the second message in.
		MessageManager.Instance().GetInvititionCode();
		OpenMessages();
		MessageItemLogic[] items = Find(Items).GetComponentsInChildren<MessageItemLogic>();
		Assert.Equal(2, items.Length);
		long before = Chips;
		foreach (MessageItemLogic item in items)
			item.ButtonClick();
		// The two claims pay 1,000 and 500 and set five present spins.
		Assert.Equal(before + 1000 + 500, Chips);
		Assert.Equal(5, LocalStorageHelper.GetMiscIntConf("present_user_free_cnt"));
		CloseMessages();
		Start();
		OpenMessages();
		// After a restart, with every message claimed, only the welcome item is left.
		Assert.Equal(1, Find(Items).transform.childCount);
		Assert.Equal("welcomeMsg(Clone)", Find(Items).transform.GetChild(0).name);
	}

	[Fact]
	public void BigWinTickerAndServerPopupShowInTheBroadcast()
	{
		UILabel ticker = Find("broadcast/Broadcast/labelH").GetComponent<UILabel>();
		ServerFixture.Until(() => ticker.text == "Welcome to the casino!");
		// The server pushes notice 1051 straight down the client's session.
		User.Session.Send(1051, new SysUserWinLargeChipsNtf { nickname = "Ann", winchips = 90000, gamename = "s1" });
		ServerFixture.Until(() => ticker.text.Contains("Ann") && ticker.text.Contains("90000") && ticker.text.Contains("s1"));
		EngineHost.Click("UI Root/menuView/Widget/s1/BGSprite");
		ServerFixture.Until(() => EngineHost.SceneName == "FruitFiesta" && HitMillionsCasinoSDK._isInitGameOK);
		// Inside a machine the ticker lives in a cloned broadcast root under the camera, so it is
		// looked up again.
		ticker = Find("mainCamera/BroadcastRoot(Clone)/Broadcast/labelH").GetComponent<UILabel>();
		User.Session.Send(1051, new SysUserWinLargeChipsNtf { nickname = "Bo", winchips = 70000, gamename = "s2" });
		ServerFixture.Until(() => ticker.text.Contains("Bo") && ticker.text.Contains("70000"));
	}

	string Me { get { return DataStoreAgent.Instance().Uid; } }

	[Fact]
	public void FriendsSendAcceptRefuseListAndRemove()
	{
		using (var bob = new Peer(srv, "77", "Bob"))
		{
			string nick = HitMillionsCasinoSDK._myNickName;
			// The msgType values checked below, in order, are 1 for the invite, 2 for accept, 3
			// for refuse and 5 for remove, as the peer receives them in notice 1141.
			ChatProtoHandler.FriendInviteReq("77", nick);
			FriendMsgInfo got = bob.Wait<FriendMessageNtf>(1141).info;
			Assert.Equal(Me, got.userId);
			Assert.Equal(1, got.msgType);
			ChatProtoHandler.FriendAcceptReq("77", nick);
			Assert.Equal(2, bob.Wait<FriendMessageNtf>(1141).info.msgType);
			Assert.Contains("77", User.Friends);
			new ChatProtoHandler().FriendRefuseReq("77", nick);
			Assert.Equal(3, bob.Wait<FriendMessageNtf>(1141).info.msgType);
			ChatProtoHandler.FriendRemoveReq("77", nick);
			Assert.Equal(5, bob.Wait<FriendMessageNtf>(1141).info.msgType);
			Assert.DoesNotContain("77", User.Friends);
			// Removal must clear both friend lists on the server.
			Assert.DoesNotContain(Me, bob.User.Friends);
		}
	}

	[Fact]
	public void PrivateChatReachesTheOtherPlayer()
	{
		using (var bob = new Peer(srv, "77", "Bob"))
		{
			ChatProtoHandler.ChatPrivateReq("77", new Chat.ChatInfo { type = 2, content = "hi Bob" });
			Chat.ChatPrivateNtf got = bob.Wait<Chat.ChatPrivateNtf>(1010);
			Assert.Equal(Me, got.fromUserId);
			Assert.Equal("hi Bob", got.chatInfo.content);
		}
	}

	/// <summary>
	/// Seat 0 holds the local player and seat 1 the first other player at the table.
	/// </summary>
	const string Seats = "UI Root/mainCamera/GameMain/OtherPlayersRoot/";

	static void EnterFruitFiesta()
	{
		EngineHost.Click("UI Root/menuView/Widget/s1/BGSprite");
		// Waits for the join-table ack as well, since the seats are filled only after joining.
		ServerFixture.Until(() => EngineHost.SceneName == "FruitFiesta" && HitMillionsCasinoSDK._isInitGameOK && HitMillionsCasinoSDK._isSocketConnect && SlotProtoHandler._joinTableAck != null);
		EngineHost.RunFor(2);
	}

	static void Join(Peer p)
	{
		// The peer sends 13 and then 101 without waiting, then takes join ack 102 and expects
		// result 0.
		p.Send(13, new InitGameReq { type = "slot", name = "s1" });
		p.Send(101, new SlotJoinTableReq { slotId = "s1" });
		Assert.Equal(0, p.Wait<SlotJoinTableAck>(102).result);
	}

	[Fact]
	public void PlayerDetailFromATableSeatAndAddFriend()
	{
		EnterFruitFiesta();
		using (var bob = new Peer(srv, "77", "Bob"))
		{
			Join(bob);
			ServerFixture.Until(() => EngineHost.Find(Seats + "1/name/label").GetComponent<UILabel>().text == "Bob");
			EngineHost.Click(Seats + "1/avatar");
			EngineHost.RunFor(0.2f);
			Assert.Equal("77", Label("MyDetailInfo(Clone)/dlg/ID"));
			Assert.Equal("Bob", Label("MyDetailInfo(Clone)/dlg/MyInfo/MyNameLabel"));
			// The peer was created with 1,000 chips.
			Assert.Equal("1,000", Label("MyDetailInfo(Clone)/dlg/MyInfo/CoinImage/MyCashLabel"));
			EngineHost.Click("UI Root/MyDetailInfo(Clone)/dlg/addFriend");
			FriendMsgInfo got = bob.Wait<FriendMessageNtf>(1141).info;
			Assert.Equal(Me, got.userId);
			Assert.Equal(1, got.msgType);
		}
	}

	[Fact]
	public void RoomChatShowsOwnAndOthersBubbles()
	{
		EnterFruitFiesta();
		using (var bob = new Peer(srv, "77", "Bob"))
		{
			Join(bob);
			ServerFixture.Until(() => EngineHost.Find(Seats + "1/name/label").GetComponent<UILabel>().text == "Bob");
			// The chat button sits on the player's own seat, 0.
			EngineHost.Click(Seats + "0/btnChat(Clone)");
			EngineHost.RunFor(0.1f);
			EngineHost.Click(Seats + "0/shortWords(Clone)/1");
			EngineHost.RunFor(0.1f);
			Assert.Equal("Good luck!", Label("mainCamera/GameMain/OtherPlayersRoot/0/1(Clone)/Label"));
			Chat.ChatPublicNtf heard = bob.Wait<Chat.ChatPublicNtf>(1020);
			Assert.Equal(Me, heard.fromUserId);
			Assert.Equal("Good luck!", heard.chatInfo.content);
			// Console output is captured from here, while the peer's table chat arrives and is
			// shown.
			TextWriter console = Console.Out, log = new StringWriter();
			Console.SetOut(log);
			bob.Send(GameServer.Tcp.TableChat, new TableChatNtf { fromUserId = "77", chatInfo = new DALROVAN.Protocol.slot.ChatInfo { type = 2, content = "Nice win!" } });
			ServerFixture.Until(() => EngineHost.Find(Seats + "1/shortWordItem(Clone)/Label") != null && Label("mainCamera/GameMain/OtherPlayersRoot/1/shortWordItem(Clone)/Label") == "Nice win!");
			EngineHost.RunFor(0.5f);
			Console.SetOut(console);
			// Exactly one log line for the peer's message shows the notice was handled once.
			Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("OnRoomMessageNotify fromId: 77"));
		}
	}

	[Fact]
	public void AWinOverTheShareMultipleIsSharedToTheTimeline()
	{
		// Every reel all 8s: five 8s on every line, far over the share multiple (300), and no mini-game.
		string data = Path.Combine(EngineHost.DataPath, "server");
		ServerFixture.Copy(Path.Combine(EngineHost.Root, "stubs/GameServer/data"), data);
		string gd = Path.Combine(data, "static", "gd", "s1_1");
		var c = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(gd)).AsObject();
		// The gift block is left in; only the scatter, bonus and box triggers are removed.
		foreach (string k in new[] { "scatter", "bonus", "box" }) c.Remove(k);
		c["reels"] = System.Text.Json.Nodes.JsonNode.Parse("[[[8,1]],[[8,1]],[[8,1]],[[8,1]],[[8,1]]]");
		File.WriteAllText(gd, c.ToJsonString());
		// The client's socket is closed and the old server stopped before the new one serves, so
		// that Start verifies against the rewritten data.
		HitMillionsCasinoSDK.CloseSocket();
		srv.Stop();
		srv = new GameServer.Server(data);
		ServerFixture.Serve(srv);
		Start();
		Connect();
		EnterFruitFiesta();
		EngineHost.Click("UI Root/mainCamera/Bottom/BtnSpin");
		ServerFixture.Until(() => SlotProtoHandler._spinAck != null);
		string panel = "mainCamera/MiniGame/SharePanel(Clone)/";
		ServerFixture.Until(() => Find(panel + "timeline") != null && Find(panel + "timeline").activeSelf);
		EngineHost.Click("UI Root/" + panel + "timeline/post");
		// Posting from the panel raises the machine's share count to 1.
		Assert.Equal(1, SlotBase.Inst._shareTimes);
		EngineHost.Click("UI Root/" + panel + "close");
		Assert.False(Find(panel.TrimEnd('/')).activeSelf);
	}
}
