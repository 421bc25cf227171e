/*
 * Routes chat protocol messages between the game and the server, and builds chat and friend
 * requests. InitProtoHandler registers three receive handlers with ProtoHandler by message id, and
 * each handler decodes the raw bytes into its message type with ProtoHandler.ReadMessage. Public
 * chat from other users is kept in a static list and passed to the _chatRoomNotify delegate, while
 * private acks and notices are only logged. Each outgoing method fills one request object and
 * hands it, with its message id, to HitMillionsCasinoSDK.SendProtoReq without waiting for a reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Protocol;
using DALROVAN.Protocol.friend;
using DALROVAN.Protocol.chat;



public class ChatProtoHandler {
	/// <summary>
	/// Signature of the callback that receives each public chat notice accepted by ChatPublicNtf.
	/// </summary>
	public delegate void ChatRoomNotify(DALROVAN.Protocol.chat.ChatPublicNtf ntf);
	public static ChatRoomNotify _chatRoomNotify;
	/// <summary>
	/// Grows by one entry for each accepted public notice and is never trimmed here; being static,
	/// it outlives any single chat view.
	/// </summary>
	protected static List<DALROVAN.Protocol.chat.ChatPublicNtf> _chatPublicMsgList = new List<DALROVAN.Protocol.chat.ChatPublicNtf>();

	public static void InitProtoHandler() {
		// Binds the private ack id and the public and private notice ids to the handlers below;
		// the request methods do not depend on this registration.
		ProtoHandler.RegisterHandler ((uint)ChatMsgId.MSGID_PRIVATE_CHAT_ACK, ChatPrivateAck);	
		ProtoHandler.RegisterHandler ((uint)ChatMsgId.MSGID_PUBLIC_CHAT_NTF, ChatPublicNtf);
		ProtoHandler.RegisterHandler ((uint)ChatMsgId.MSGID_PRIVATE_CHAT_NTF, ChatPrivateNtf);
	}

	public static void ChatPrivateAck(uint msgId, byte[] data) {
		DALROVAN.Protocol.chat.ChatPrivateAck ack = (DALROVAN.Protocol.chat.ChatPrivateAck)ProtoHandler.ReadMessage (typeof(DALROVAN.Protocol.chat.ChatPrivateAck), data, 0, -1);
		// A result of 0 is success; any other value is logged as a failure and nothing else
		// happens.
		if (ack.result == 0)
			Debug.Log ("ChatPrivateAck, result: " + ack.result + " OK");
		else
			Debug.Log ("ChatPrivateAck, result: " + ack.result + " failed");
	}
	public static void ChatPublicNtf(uint msgId, byte[] data) {
		DALROVAN.Protocol.chat.ChatPublicNtf publicNtf = (DALROVAN.Protocol.chat.ChatPublicNtf)ProtoHandler.ReadMessage (typeof(DALROVAN.Protocol.chat.ChatPublicNtf), data, 0, -1);
		if (publicNtf != null) {
			// A message whose sender id equals the local user's id is dropped, so the user's own
			// lines are neither stored nor announced again; String.Equals treats two nulls as
			// equal.
			if (!String.Equals(publicNtf.fromUserId, HitMillionsCasinoSDK._uid)) {
				// The list is appended before the delegate fires, so a listener that calls
				// GetChatMessageCount already sees the new message.
				_chatPublicMsgList.Add (publicNtf);
				if (_chatRoomNotify != null)
					_chatRoomNotify (publicNtf);
			}
		} else
			Debug.Log ("ChatPublicNtf, null: failed");
	}
	public static void ChatPrivateNtf(uint msgId, byte[] data) {
		DALROVAN.Protocol.chat.ChatPrivateNtf privateNtf = (DALROVAN.Protocol.chat.ChatPrivateNtf)ProtoHandler.ReadMessage (typeof(DALROVAN.Protocol.chat.ChatPrivateNtf), data, 0, -1);
		// Private notices are only logged; they are not stored or forwarded.
		if (privateNtf != null)
			Debug.Log ("ChatPrivateNtf, from: " + privateNtf.fromUserId + " Msg:" + privateNtf.chatInfo.content);
		else
			Debug.Log ("ChatPrivateNtf, null failed");
	}
	public static int GetChatMessageCount() {
		return _chatPublicMsgList.Count;
	}
	/// <summary>
	/// Returns the live list, not a copy, so a caller that changes it changes the history kept
	/// here.
	/// </summary>
	public static List<DALROVAN.Protocol.chat.ChatPublicNtf> GetChatPublicNtfMsgList() {
		return _chatPublicMsgList;
	}
	public static void ChatPrivateReq(string toUserId, DALROVAN.Protocol.chat.ChatInfo chatInfo) {
		DALROVAN.Protocol.chat.ChatPrivateReq req = new DALROVAN.Protocol.chat.ChatPrivateReq();
		req.toUserId = toUserId;
		req.chatInfo = chatInfo;
		HitMillionsCasinoSDK.SendProtoReq ((int)ChatMsgId.MSGID_PRIVATE_CHAT_REQ, req);
	}
	/// <summary>
	/// Uses the slot protocol's table chat and ChatInfo types and its message id; the sender id
	/// comes from the caller, not from the SDK.
	/// </summary>
	public static void ChatPublicReq(string fromId, int type, string content) {

		DALROVAN.Protocol.slot.TableChatNtf req = new DALROVAN.Protocol.slot.TableChatNtf();
		DALROVAN.Protocol.slot.ChatInfo chatInfo = new DALROVAN.Protocol.slot.ChatInfo();
		chatInfo.type = type;
		chatInfo.content = content;
		req.fromUserId = fromId;
		req.chatInfo = chatInfo;

		Debug.Log ("[REQ]发送聊天FromUserId:" + fromId + " Type:" + type + " Content:" + content);
		HitMillionsCasinoSDK.SendProtoReq ((int)DALROVAN.Protocol.slot.SlotMsgId.MSGID_TABLE_CHAT_NTF, req);
	}
	/**
		好友请求，发起者一方由 1101（请求搜索）->1103（请求添加好友）->1105（确认成为好友）
	  */

	public static void FriendInviteReq(string dstUserId, string myNickname) {
		DALROVAN.Protocol.friend.FriendInviteReq req = new DALROVAN.Protocol.friend.FriendInviteReq();
		req.dstUserId = dstUserId;
		req.myNickname = myNickname;
		HitMillionsCasinoSDK.SendProtoReq ((int)FriendMsgId.MSGID_FRIEND_INVITE_REQ, req);
	}
	public static void FriendSearchReq(string dstUserId) {
		DALROVAN.Protocol.friend.FriendSearchReq req = new DALROVAN.Protocol.friend.FriendSearchReq ();
		req.dstUserId = dstUserId;
		HitMillionsCasinoSDK.SendProtoReq ((int)FriendMsgId.MSGID_FRIEND_SEARCH_REQ, req);
	}
	public static void FriendAcceptReq(string dstUserId, string myNickname) {
		DALROVAN.Protocol.friend.FriendAcceptReq req = new DALROVAN.Protocol.friend.FriendAcceptReq ();
		req.dstUserId = dstUserId;
		req.myNickname = myNickname;
		HitMillionsCasinoSDK.SendProtoReq ((int)FriendMsgId.MSGID_FRIEND_ACCEPT_REQ, req);
	}
	/// <summary>
	/// Unlike the other request builders this is an instance method, so it needs a ChatProtoHandler
	/// object to be called.
	/// </summary>
	public void FriendRefuseReq(string dstUserId, string myNickname) {
		DALROVAN.Protocol.friend.FriendRefuseReq req = new DALROVAN.Protocol.friend.FriendRefuseReq ();
		req.dstUserId = dstUserId;
		req.myNickname = myNickname;
		HitMillionsCasinoSDK.SendProtoReq ((int)FriendMsgId.MSGID_FRIEND_REFUSE_REQ, req);
	}
	/// <summary>
	/// With no argument the request goes out with a null userId.
	/// </summary>
	public static void FriendListReq(string userId = null) {
		DALROVAN.Protocol.friend.FriendListReq req = new DALROVAN.Protocol.friend.FriendListReq ();
		req.userId = userId;
		HitMillionsCasinoSDK.SendProtoReq ((int)FriendMsgId.MSGID_FRIEND_LIST_REQ, req);
	}
	
	public static void FriendRemoveReq(string dstUserId, string myNickname) {
		DALROVAN.Protocol.friend.FriendRemoveReq req = new DALROVAN.Protocol.friend.FriendRemoveReq ();
		req.dstUserId = dstUserId;
		req.myNickname = myNickname;
		HitMillionsCasinoSDK.SendProtoReq ((int)FriendMsgId.MSGID_FRIEND_REMOVE_REQ, req);
	}
}
