/*
 * Keeps the client's view of one slot table: it sends join, quit, data and spin requests, and its
 * handlers decode the matching replies and table notifications into static state. InitProtoHandler
 * must run first. It registers the three acknowledgements through HitMillionsCasinoSDK, and the
 * notifications and the quit reply directly with ProtoHandler. A successful join reply fills the
 * player list, join notifications for the same table extend it, and spin results are merged per
 * table and seat. The latest data, spin and join replies are kept in properties that callers read
 * and the Clear methods reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Protocol.chat;
using DALROVAN.Protocol.friend;
using DALROVAN.Protocol.slot;
using DALROVAN.HitMillions.Net;
using MiniJSON;

public static class SlotProtoHandler
{
    #region 单台老虎机协议
    private static List<SlotJoinTableNtf> _joinTableNtfList = new List<SlotJoinTableNtf>();
    private static List<SlotQuitTableNtf> _quitTableNtfList = new List<SlotQuitTableNtf>();
    private static List<SlotSpinResultNtf> _slotSpinResultNtf = new List<SlotSpinResultNtf>();
    /// <summary>
    /// Filled from the join reply and extended by join notifications; quit notifications are only
    /// queued and do not remove players from it.
    /// </summary>
    private static List<PlayerInfo> _playersInRoom = new List<PlayerInfo>();

    public static SlotGetDataAck _getDataAck { get; private set; }
    public static SlotSpinAck _spinAck { get; private set; }
    public static SlotJoinTableAck _joinTableAck { get; private set; }

    public static void InitProtoHandler()
    {
        HitMillionsCasinoSDK.RegisterProtohandler(102, JoinTableAck);
        HitMillionsCasinoSDK.RegisterProtohandler(106, SlotGetDataAck);
        HitMillionsCasinoSDK.RegisterProtohandler(108, SlotSpinAck);
        ProtoHandler.RegisterHandler(161, SlotJoinTableNtf);
        ProtoHandler.RegisterHandler(163, SlotSpinResultNtf);
        ProtoHandler.RegisterHandler(162, SlotQuitTableNtf);
        ProtoHandler.RegisterHandler(104, SlotQuitTableAck);
    }

    /// <summary>
    /// Only room 0 is backed by data: GetUsersInRoom() returns the live shared list, while
    /// GetUsersInRoom(5) returns a new empty list.
    /// </summary>
    public static List<PlayerInfo> GetUsersInRoom(int roomId = 0)
    {
        if (roomId == 0)
        {
            return _playersInRoom;
        }

        return new List<PlayerInfo>();
    }

    public static void JoinTableAck(uint msgId, byte[] data)
    {
        object obj = ProtoHandler.ReadMessage(typeof(SlotJoinTableAck), data);  
        // The reply is stored before its result is checked, so a failed join also replaces the
        // previous one.
        _joinTableAck = (SlotJoinTableAck)obj;
        if (_joinTableAck.result == 0)
        {
            Debug.Log("TableId: " + _joinTableAck.tableId + " SeatNo: " + _joinTableAck.seatno + " Players: " + _joinTableAck.players.Count);
            ParsePlayerInRoom(_joinTableAck);
        }
        else
        {
            // Any non-zero result is reported to MSG_ON_ERROR listeners and leaves the player list
            // as it was.
            Messenger.Broadcast<int>("MSG_ON_ERROR", (int)ProtoErrorCode.JOIN_TABLE_ERROR);
        }
    }

    /// <summary>
    /// Clears the list first so it holds exactly the players of the latest join reply, and copies
    /// each field into a fresh PlayerInfo rather than keeping the decoded objects.
    /// </summary>
    public static void ParsePlayerInRoom(SlotJoinTableAck tableAck)
    {
        _playersInRoom.Clear();
        for (int i = 0; i < tableAck.players.Count; i++)
        {
            PlayerInfo info = new PlayerInfo();
            info.userId = tableAck.players[i].userId;
            info.nickname = tableAck.players[i].nickname;
            info.avatarType = tableAck.players[i].avatarType;
            info.avatarId = tableAck.players[i].avatarId;
            info.chips = tableAck.players[i].chips;
            info.exp = tableAck.players[i].exp;
            info.vipPoints = tableAck.players[i].vipPoints;
            info.seatno = tableAck.players[i].seatno;
            info.picID = tableAck.players[i].picID;
            _playersInRoom.Add(info);
        }
    }

    /// <summary>
    /// Linear search with an exact, case-sensitive userId match; it returns the first matching
    /// player or null.
    /// </summary>
    public static PlayerInfo GetPlayerInfoByUID(string uid)
    {
        if (_playersInRoom == null)
        {
            return null;
        }

        for (int i = 0; i < _playersInRoom.Count; i++)
        {
            if (uid == _playersInRoom[i].userId)
            {
                return _playersInRoom[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup by nickname; when two players share a nickname, the earlier entry in the list
    /// wins.
    /// </summary>
    public static PlayerInfo GetPlayerInfoByName(string name)
    {
        if (_playersInRoom != null)
        {
            for (int i = 0; i < _playersInRoom.Count; i++)
            {
                if (name == _playersInRoom[i].nickname)
                {
                    return _playersInRoom[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 请求进入房间
    /// </summary>
    public static void SendJoinTableReq(string slotId)
    { 
        SlotJoinTableReq req = new SlotJoinTableReq();
        req.slotId = slotId;
        HitMillionsCasinoSDK.SendProtoReq(101, req);
    }

    public static void SlotQuitTableReq(string userId = null)
    {
        SlotQuitTableReq req = new SlotQuitTableReq();
        // Drops the stored join reply before the quit request goes out, so callers reading
        // _joinTableAck see no table from then on.
        _joinTableAck = null;
        HitMillionsCasinoSDK.SendProtoReq(103, req);
    }

    public static void SendGetDataReq(string slotId)
    {
        SlotGetDataReq req = new SlotGetDataReq();
        req.slotId = slotId;
        HitMillionsCasinoSDK.SendProtoReq(105, req);
    }

    /// <summary>
    /// betLines and betUnit are sent unchanged; nothing here checks their range.
    /// </summary>
    public static void SendSpinReq(int betLines, int betUnit)
    {
        SlotSpinReq req = new SlotSpinReq();
        req.betLines = betLines;
        req.betUnit = betUnit;
        HitMillionsCasinoSDK.SendProtoReq(107, req);
    }

    public static void SlotGetDataAck(uint msgId, byte[] data)
    {
        object obj = ProtoHandler.ReadMessage(typeof(SlotGetDataAck), data);
        _getDataAck = (SlotGetDataAck)obj;
        // persistData is parsed only for a successful reply; ParseStart reads only a JSON object,
        // which MiniJSON returns as a Dictionary<string, object>, and skips anything else.
        if (_getDataAck.result == 0)
        {
            ParseStart(_getDataAck.persistData);
        }
    }

    public static void SlotSpinAck(uint msgId, byte[] data)
    {
        object obj = ProtoHandler.ReadMessage(typeof(SlotSpinAck), data);
        // Stored whether or not the spin succeeded; only a non-zero result is logged.
        _spinAck = (SlotSpinAck)obj;
        if (_spinAck.result == 0)
        {
            return;
        }
        Debug.Log("Spin Error: " + _spinAck.result);
    }

    public static void ClearSlotData()
    {
        // After clearing, a non-null _getDataAck means a new data reply has arrived since.
        _getDataAck = null;
    }

    public static void ClearSlotSpinData()
    {
        _spinAck = null;
    }

    private static void ParseStart(string data)
    {
        Dictionary<string, object> dic = Json.Deserialize(data) as Dictionary<string, object>;
        for (int i = 0; dic != null && i < dic.Count; i++)
        {
        }
    }
    #endregion

    #region 业务协议
    public static void SlotQuitTableAck(uint msgId, byte[] data)
    {
        SlotQuitTableAck slotQuitTableAck = ProtoHandler.ReadMessage(typeof(SlotQuitTableAck), data) as SlotQuitTableAck;
        if (slotQuitTableAck.result == 0)
        {

        }
    }


    public static void SlotJoinTableNtf(uint msgId, byte[] data)
    {
        SlotJoinTableNtf slotJoinTableNtf = ProtoHandler.ReadMessage(typeof(SlotJoinTableNtf), data) as SlotJoinTableNtf;
        if (slotJoinTableNtf != null)
        {
            // Dropped when no join reply is stored; notifications for any other tableId are
            // dropped, so only players at this table are added.
            if (_joinTableAck != null && slotJoinTableNtf.tableId == _joinTableAck.tableId)
            {
                _joinTableNtfList.Add(slotJoinTableNtf);
                _playersInRoom.Add(slotJoinTableNtf.player);
            }
        }
    }

    public static List<SlotJoinTableNtf> GetSlotJoinTableNtf()
    {
        return _joinTableNtfList;
    }

    public static void SlotQuitTableNtf(uint msgId, byte[] data)
    {
        SlotQuitTableNtf slotQuitTableNtf = ProtoHandler.ReadMessage(typeof(SlotQuitTableNtf), data) as SlotQuitTableNtf;
        if (slotQuitTableNtf != null)
        {
            _quitTableNtfList.Add(slotQuitTableNtf);
        }
    }

    public static List<SlotQuitTableNtf> GetSlotQuitTableNtf()
    {
        return _quitTableNtfList;
    }

    public static void SlotSpinResultNtf(uint msgId, byte[] data)
    {
        SlotSpinResultNtf slotSpinResultNtf = ProtoHandler.ReadMessage(typeof(SlotSpinResultNtf), data) as SlotSpinResultNtf;
        if (slotSpinResultNtf != null)
        {
            SlotSpinResultNtf localNtf;
            for(int i = 0; i < _slotSpinResultNtf.Count; i++)
            {
                localNtf = _slotSpinResultNtf[i];
                // Merges by table and seat: a second result for table 7, seat 2 overwrites
                // betChips and winChips on the entry already stored and keeps its other fields, so
                // the list holds at most one entry per table and seat.
                if (localNtf.tableId == slotSpinResultNtf.tableId && slotSpinResultNtf.seatno == localNtf.seatno)
                {
                    localNtf.betChips = slotSpinResultNtf.betChips;
                    localNtf.winChips = slotSpinResultNtf.winChips;
                    return;
                }
            }

            _slotSpinResultNtf.Add(slotSpinResultNtf);
        }
    }

    public static List<SlotSpinResultNtf> GetSlotSpinResultNtf()
    {
        return _slotSpinResultNtf;
    }

    public static void ParseSpinResultTest()
    {


    }

    #endregion
}
