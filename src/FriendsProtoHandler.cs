/*
 * Decodes friend-related server messages with ProtoHandler.ReadMessage, one static handler per
 * message type. Each handler takes a message id and the raw body bytes, the same signature
 * ProtoHandler dispatches to. Friend message notifications are appended to a static list that
 * lasts for the whole process. The acknowledgements are decoded and their result checked against
 * zero, and only the search acknowledgement acts on it, by logging the found user.
 */
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Protocol.chat;
using DALROVAN.Protocol.friend;
using DALROVAN.HitMillions.Net;

public class FriendsProtoHandler
{
    #region 好友业务协议
    public static void InitProtoHandler()
    {
        ProtoHandler.RegisterHandler(1102, FriendSearchAck);
        ProtoHandler.RegisterHandler(1104, FriendInviteAck);
        ProtoHandler.RegisterHandler(1106, FriendAcceptAck);
        ProtoHandler.RegisterHandler(1108, FriendRefuseAck);
        ProtoHandler.RegisterHandler(1110, FriendListAck);
        ProtoHandler.RegisterHandler(1112, FriendRemoveAck);
        ProtoHandler.RegisterHandler(1141, FriendMessageNtf);
    }

    /// <summary>
    /// Only non-null decoded notifications are added, in arrival order, and nothing in this class
    /// removes them.
    /// </summary>
    protected static List<FriendMessageNtf> _friendMsgNtfList = new List<FriendMessageNtf>();
    
    public static void FriendMessageNtf(uint msgId, byte[] data)
    {
        // The `as` cast gives null when the decoded object is not a FriendMessageNtf.
        FriendMessageNtf friendMessageNtf = ProtoHandler.ReadMessage(typeof(FriendMessageNtf), data) as FriendMessageNtf;
        if (friendMessageNtf != null) _friendMsgNtfList.Add(friendMessageNtf);
        if (friendMessageNtf != null) Debug.Log("FriendMessageNtf, userId: " + friendMessageNtf.info.userId + " nickname: " + friendMessageNtf.info.nickname + " msgType: " + friendMessageNtf.info.msgType);
    }
    
    public static void FriendInviteAck(uint msgId, byte[] data)
    {
        FriendInviteAck ack = ProtoHandler.ReadMessage(typeof(FriendInviteAck), data) as FriendInviteAck;
        // A zero result is the case the handlers in this class single out; it is the same value
        // JoinTableAck treats as a successful join.
        if (ack.result == 0)
        {
                    
        }
    }
    
    public static void FriendSearchAck(uint msgId, byte[] data)
    {
        FriendSearchAck ack = ProtoHandler.ReadMessage(typeof(FriendSearchAck), data) as FriendSearchAck;
        if (ack.result == 0)
        {
            // The found user's id, nickname and online flag are only logged; the search result is
            // not stored anywhere.
            Debug.Log("FriendSearchAck, userId: " + ack.user.userId + " nickname: " + ack.user.nickname + " online: " + ack.user.online);
        }
    }
    
    public static void FriendAcceptAck(uint msgId, byte[] data)
    {
        FriendAcceptAck ack = ProtoHandler.ReadMessage(typeof(FriendAcceptAck), data) as FriendAcceptAck;
        if (ack.result == 0)
        {
                    
        }
    }
    
    public static void FriendRefuseAck(uint msgId, byte[] data)
    {
        FriendRefuseAck ack = ProtoHandler.ReadMessage(typeof(FriendRefuseAck), data) as FriendRefuseAck;
        if (ack.result == 0)
        {
                    
        }
    }
    
    public static void FriendListAck(uint msgId, byte[] data)
    {
        FriendListAck ack = ProtoHandler.ReadMessage(typeof(FriendListAck), data) as FriendListAck;
        if (ack.result == 0)
        {
                    
        }
    }
    
    public static void FriendRemoveAck(uint msgId, byte[] data)
    {
        FriendRemoveAck ack = ProtoHandler.ReadMessage(typeof(FriendRemoveAck), data) as FriendRemoveAck;
        if (ack.result == 0)
        {
                    
        }
    }
    #endregion
}
