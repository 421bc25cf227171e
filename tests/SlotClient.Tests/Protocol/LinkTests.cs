/*
 * Sends each request kind from the client and checks that the peer decodes it under its id with
 * the expected fields. Acks and notices are then sent back, and each test waits for the game's own
 * handlers to record them. The constructor adds the connect acks, slot and chat routing to what
 * LoopLink registers. Each request/ack pair here uses an odd id for the request and the next id
 * for its ack.
 */
using System;
using DALROVAN.HitMillions.Net;
using DALROVAN.Protocol.connect;
using DALROVAN.Protocol.slot;
using DALROVAN.Protocol.friend;
using DALROVAN.Protocol.sysmsg;
using Chat = DALROVAN.Protocol.chat;
using Xunit;

// Each request/ack kind through SocketClient's framing and ProtoHandler's routing to the game's own handlers.
[Collection("socket link")]
public class LinkTests : LoopLink
{
    /// <summary>
    /// The subclass exists only so the test can read the count of the protected static notice list.
    /// </summary>
    class FriendsProbe : FriendsProtoHandler { public static int Count { get { return _friendMsgNtfList.Count; } } }

    public LinkTests()
    {
        ProtoHandler.RegisterHandler(12, HitMillionsCasinoSDK.VerifyReqAck);
        ProtoHandler.RegisterHandler(14, HitMillionsCasinoSDK.InitGameAck);
        ProtoHandler.RegisterHandler(18, HitMillionsCasinoSDK.InitAppAck);
        SlotProtoHandler.InitProtoHandler();
        ChatProtoHandler.InitProtoHandler();
    }

    // A failing ack clears the flag its handler keeps, a succeeding one sets it.
    void Ack(int id, Func<int, object> ack, Func<bool> flag)
    {
        // A failure is sent first, so the final wait on the flag can pass only through this
        // success ack and not through a flag set earlier.
        srv.Send(id, ack(1));
        Until(() => !flag());
        srv.Send(id, ack(0));
        Until(flag);
    }

    [Fact]
    public void ConnectRequestsAndAcks()
    {
        Ask(11, new VerifyReq { userId = "u1", sessionKey = "k1" }, r => r.userId + r.sessionKey, "u1k1");
        Ack(12, r => new VerifyAck { result = r }, () => HitMillionsCasinoSDK._isVerifyOK);
        Ask(13, new InitGameReq { type = "slot", name = "s3" }, r => r.type + r.name, "slots3");
        Ack(14, r => new InitGameAck { result = r }, () => HitMillionsCasinoSDK._isInitGameOK);
        Ask(17, new InitAppReq { type = "chat", name = "ct01" }, r => r.type + r.name, "chatct01");
        Ack(18, r => new InitAppAck { result = r }, () => HitMillionsCasinoSDK._isInitChat);
    }

    [Fact]
    public void SlotRequestsAcksAndNotices()
    {
        Ask(101, new SlotJoinTableReq { slotId = "s3" }, r => r.slotId, "s3");
        // 5,000,000,000 is beyond int range, so this checks that the 64-bit chips field arrives
        // intact.
        srv.Send(102, new SlotJoinTableAck { tableId = 7, seatno = 1, players = { new PlayerInfo { userId = "p2", seatno = 2, chips = 5000000000 } } });
        Until(() => SlotProtoHandler.GetPlayerInfoByUID("p2") != null);
        Assert.Equal(5000000000, SlotProtoHandler.GetPlayerInfoByUID("p2").chips);
        // Cleared before the request, so the non-null wait below can pass only through the new
        // ack; ClearSlotSpinData does the same for the spin.
        SlotProtoHandler.ClearSlotData();
        Ask(105, new SlotGetDataReq { slotId = "s3" }, r => r.slotId, "s3");
        srv.Send(106, new SlotGetDataAck { persistData = "{}" });
        Until(() => SlotProtoHandler._getDataAck != null);
        SlotProtoHandler.ClearSlotSpinData();
        Ask(107, new SlotSpinReq { betLines = 9, betUnit = 100 }, r => r.betLines + "x" + r.betUnit, "9x100");
        srv.Send(108, new SlotSpinAck { result = 208, matrix = "[[1]]", gameResults = { new SlotGameResult { resultType = "BONUS", listData = "null" } } });
        Until(() => SlotProtoHandler._spinAck != null);
        Assert.Equal(208, SlotProtoHandler._spinAck.result);
        Assert.Equal("BONUS", SlotProtoHandler._spinAck.gameResults[0].resultType);
        // The quit request has no fields, so both sides compare as the empty string.
        Ask(103, new SlotQuitTableReq(), r => "", "");
        srv.Send(104, new SlotQuitTableAck());
        // A join notice that arrives after the quit still adds player p3 to the handler's list.
        srv.Send(161, new SlotJoinTableNtf { tableId = 7, player = new PlayerInfo { userId = "p3", seatno = 3 } });
        Until(() => SlotProtoHandler.GetPlayerInfoByUID("p3") != null);
    }

    [Fact]
    public void ChatFriendAndSystemMessages()
    {
        Chat.ChatPublicNtf heard = null;
        ChatProtoHandler.ChatRoomNotify hear = n => heard = n;
        // The handler is subscribed to a static event and removed in finally, so it does not
        // outlive this test.
        ChatProtoHandler._chatRoomNotify += hear;
        try
        {
            Ask(164, new TableChatNtf { fromUserId = "u1", chatInfo = new ChatInfo { type = 2, content = "hi" } }, r => r.chatInfo.content, "hi");
            srv.Send(1020, new Chat.ChatPublicNtf { fromUserId = "p2", chatInfo = new Chat.ChatInfo { type = 2, content = "yo" } });
            Until(() => heard != null);
            Assert.Equal("yo", heard.chatInfo.content);
        }
        finally { ChatProtoHandler._chatRoomNotify -= hear; }
        Ask(1001, new Chat.ChatPrivateReq { toUserId = "p2", chatInfo = new Chat.ChatInfo { content = "pm" } }, r => r.toUserId + r.chatInfo.content, "p2pm");
        srv.Send(1002, new Chat.ChatPrivateAck());
        Ask(1103, new FriendInviteReq { dstUserId = "p2", myNickname = "me" }, r => r.dstUserId + r.myNickname, "p2me");
        srv.Send(1104, new FriendInviteAck());
        Ask(1109, new FriendListReq { userId = "u1" }, r => r.userId, "u1");
        srv.Send(1110, new FriendListAck());
        // The notice list is static and may already hold entries, so the wait is measured against
        // this baseline.
        int friends = FriendsProbe.Count;
        srv.Send(1141, new FriendMessageNtf { info = new FriendMsgInfo { userId = "p2", nickname = "P2", msgType = 1 } });
        Until(() => FriendsProbe.Count > friends);
        // 1L << 40 is 1,099,511,627,776, beyond int range, so the 64-bit win is checked end to
        // end.
        srv.Send(1051, new SysUserWinLargeChipsNtf { nickname = "big", winchips = 1L << 40, gamename = "Pirate" });
        Until(() => GameNotificationMsgHandler.GetWinLargeChipsNtf().Exists(n => n.winchips == 1L << 40));
    }
}
