/*
 * Defines the error codes shared by client and server over protobuf. Each member's ProtoEnum Value
 * is the integer written on the wire, so a renumbered member would no longer match the other side.
 * General failures take 1–3, and failures tied to users, tables, seats, chips, bets and the slot
 * server take 101–108.
 */
using ProtoBuf;
using DALROVAN.Protocol;
using DALROVAN.Protocol.chat;
using DALROVAN.Protocol.friend;
using DALROVAN.Protocol.connect;
using DALROVAN.Protocol.sysmsg;
using DALROVAN.Protocol.slot;

namespace DALROVAN.Protocol
{
    [ProtoContract(Name = @"ErrorCode")]
    public enum ErrorCode
    {
        /// <summary>
        /// SUCCESS is 0, which is default(ErrorCode), so an ErrorCode field that was never assigned
        /// reads as success.
        /// </summary>
        [ProtoEnum(Name = @"SUCCESS", Value = 0)]
        SUCCESS = 0,
        [ProtoEnum(Name = @"ERR_PROTOCOL", Value = 1)]
        ERR_PROTOCOL = 1,
        [ProtoEnum(Name = @"ERR_SERVER", Value = 2)]
        ERR_SERVER = 2,
        [ProtoEnum(Name = @"ERR_STORAGE", Value = 3)]
        ERR_STORAGE = 3,
        [ProtoEnum(Name = @"ERR_INVALID_USER", Value = 101)]
        ERR_INVALID_USER = 101,
        [ProtoEnum(Name = @"ERR_NO_TABLE", Value = 102)]
        ERR_NO_TABLE = 102,
        [ProtoEnum(Name = @"ERR_INVALID_TABLE", Value = 103)]
        ERR_INVALID_TABLE = 103,
        [ProtoEnum(Name = @"ERR_INVALID_SEATNO", Value = 104)]
        ERR_INVALID_SEATNO = 104,
        [ProtoEnum(Name = @"ERR_CHIPS_NOT_ENOUGH", Value = 105)]
        ERR_CHIPS_NOT_ENOUGH = 105,
        [ProtoEnum(Name = @"ERR_INVALID_BET", Value = 106)]
        ERR_INVALID_BET = 106,
        [ProtoEnum(Name = @"ERR_USER_STATE", Value = 107)]
        ERR_USER_STATE = 107,
        [ProtoEnum(Name = @"ERR_SLOT_SERVER", Value = 108)]
        ERR_SLOT_SERVER = 108

    }

}
