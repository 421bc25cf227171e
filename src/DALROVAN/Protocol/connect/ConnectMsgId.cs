/*
 * Message ids for the connection lifecycle: heartbeat, verification, setting up and tearing down
 * the game and the app, and the daily-win query. Each request id is odd and its ACK is the next
 * even number, from 11/12 through 19/20, with the heartbeat notice alone at 10.
 */
using ProtoBuf;
using DALROVAN.Protocol;

namespace DALROVAN.Protocol.connect
{
    [ProtoContract(Name = @"ConnectMsgId")]
    public enum ConnectMsgId
    {
        /// <summary>
        /// Zero is default(ConnectMsgId), so an id that was never set reads as MSGID_NULL and not
        /// as a real message.
        /// </summary>
        [ProtoEnum(Name = @"MSGID_NULL", Value = 0)]
        MSGID_NULL = 0,
        [ProtoEnum(Name = @"MSGID_HEARTBEAT_NTF", Value = 10)]
        MSGID_HEARTBEAT_NTF = 10,
        [ProtoEnum(Name = @"MSGID_VERIFY_REQ", Value = 11)]
        MSGID_VERIFY_REQ = 11,
        [ProtoEnum(Name = @"MSGID_VERIFY_ACK", Value = 12)]
        MSGID_VERIFY_ACK = 12,
        [ProtoEnum(Name = @"MSGID_INIT_GAME_REQ", Value = 13)]
        MSGID_INIT_GAME_REQ = 13,
        [ProtoEnum(Name = @"MSGID_INIT_GAME_ACK", Value = 14)]
        MSGID_INIT_GAME_ACK = 14,
        [ProtoEnum(Name = @"MSGID_DESTROY_GAME_REQ", Value = 15)]
        MSGID_DESTROY_GAME_REQ = 15,
        [ProtoEnum(Name = @"MSGID_DESTROY_GAME_ACK", Value = 16)]
        MSGID_DESTROY_GAME_ACK = 16,
        [ProtoEnum(Name = @"MSGID_INIT_APP_REQ", Value = 17)]
        MSGID_INIT_APP_REQ = 17,
        [ProtoEnum(Name = @"MSGID_INIT_APP_ACK", Value = 18)]
        MSGID_INIT_APP_ACK = 18,
        [ProtoEnum(Name = @"MSGID_DAILY_WIN_REQ", Value = 19)]
        MSGID_DAILY_WIN_REQ = 19,
        [ProtoEnum(Name = @"MSGID_DAILY_WIN_ACK", Value = 20)]
        MSGID_DAILY_WIN_ACK = 20

    }

}
