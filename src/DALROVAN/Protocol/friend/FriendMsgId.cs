/*
 * Message ids for managing friends: search, invite, accept, refuse, list and remove. Requests and
 * ACKs come in odd/even pairs from 1101/1102 to 1111/1112. The whole range stays clear of the chat
 * (1001–1020), system (1051–1052), connect and slot ids, so a bare number names only one message
 * across these enums.
 */
using ProtoBuf;
using DALROVAN.Protocol;

namespace DALROVAN.Protocol.friend
{
    [ProtoContract(Name = @"FriendMsgId")]
    public enum FriendMsgId
    {
        [ProtoEnum(Name = @"MSGID_FRIEND_SEARCH_REQ", Value = 1101)]
        MSGID_FRIEND_SEARCH_REQ = 1101,
        [ProtoEnum(Name = @"MSGID_FRIEND_SEARCH_ACK", Value = 1102)]
        MSGID_FRIEND_SEARCH_ACK = 1102,
        [ProtoEnum(Name = @"MSGID_FRIEND_INVITE_REQ", Value = 1103)]
        MSGID_FRIEND_INVITE_REQ = 1103,
        [ProtoEnum(Name = @"MSGID_FRIEND_INVITE_ACK", Value = 1104)]
        MSGID_FRIEND_INVITE_ACK = 1104,
        [ProtoEnum(Name = @"MSGID_FRIEND_ACCEPT_REQ", Value = 1105)]
        MSGID_FRIEND_ACCEPT_REQ = 1105,
        [ProtoEnum(Name = @"MSGID_FRIEND_ACCEPT_ACK", Value = 1106)]
        MSGID_FRIEND_ACCEPT_ACK = 1106,
        [ProtoEnum(Name = @"MSGID_FRIEND_REFUSE_REQ", Value = 1107)]
        MSGID_FRIEND_REFUSE_REQ = 1107,
        [ProtoEnum(Name = @"MSGID_FRIEND_REFUSE_ACK", Value = 1108)]
        MSGID_FRIEND_REFUSE_ACK = 1108,
        [ProtoEnum(Name = @"MSGID_FRIEND_LIST_REQ", Value = 1109)]
        MSGID_FRIEND_LIST_REQ = 1109,
        [ProtoEnum(Name = @"MSGID_FRIEND_LIST_ACK", Value = 1110)]
        MSGID_FRIEND_LIST_ACK = 1110,
        [ProtoEnum(Name = @"MSGID_FRIEND_REMOVE_REQ", Value = 1111)]
        MSGID_FRIEND_REMOVE_REQ = 1111,
        [ProtoEnum(Name = @"MSGID_FRIEND_REMOVE_ACK", Value = 1112)]
        MSGID_FRIEND_REMOVE_ACK = 1112,
        /// <summary>
        /// The friend notice jumps to 1141, leaving a gap after the last request/ACK pair at
        /// 1111/1112.
        /// </summary>
        [ProtoEnum(Name = @"MSGID_FRIEND_MSG_NTF", Value = 1141)]
        MSGID_FRIEND_MSG_NTF = 1141

    }

}
