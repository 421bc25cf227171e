/*
 * Message ids for play at a slot table. Joining, quitting, fetching table data and spinning use
 * odd request and even ACK pairs from 101/102 to 107/108. Notices for joins, quits, spin results
 * and table chat take 161–164, and a test pair sits at 191/192.
 */
using ProtoBuf;
using DALROVAN.Protocol;

namespace DALROVAN.Protocol.slot
{
    [ProtoContract(Name = @"SlotMsgId")]
    public enum SlotMsgId
    {
        /// <summary>
        /// These ids reuse the numbers 101–108 found in ErrorCode, but they belong to a separate
        /// enum, so neither set constrains the other.
        /// </summary>
        [ProtoEnum(Name = @"MSGID_JOIN_TABLE_REQ", Value = 101)]
        MSGID_JOIN_TABLE_REQ = 101,
        [ProtoEnum(Name = @"MSGID_JOIN_TABLE_ACK", Value = 102)]
        MSGID_JOIN_TABLE_ACK = 102,
        [ProtoEnum(Name = @"MSGID_QUIT_TABLE_REQ", Value = 103)]
        MSGID_QUIT_TABLE_REQ = 103,
        [ProtoEnum(Name = @"MSGID_QUIT_TABLE_ACK", Value = 104)]
        MSGID_QUIT_TABLE_ACK = 104,
        [ProtoEnum(Name = @"MSGID_GET_DATA_REQ", Value = 105)]
        MSGID_GET_DATA_REQ = 105,
        [ProtoEnum(Name = @"MSGID_GET_DATA_ACK", Value = 106)]
        MSGID_GET_DATA_ACK = 106,
        [ProtoEnum(Name = @"MSGID_SPIN_REQ", Value = 107)]
        MSGID_SPIN_REQ = 107,
        [ProtoEnum(Name = @"MSGID_SPIN_ACK", Value = 108)]
        MSGID_SPIN_ACK = 108,
        [ProtoEnum(Name = @"MSGID_JOIN_TABLE_NTF", Value = 161)]
        MSGID_JOIN_TABLE_NTF = 161,
        [ProtoEnum(Name = @"MSGID_QUIT_TABLE_NTF", Value = 162)]
        MSGID_QUIT_TABLE_NTF = 162,
        [ProtoEnum(Name = @"MSGID_SPIN_RESULT_NTF", Value = 163)]
        MSGID_SPIN_RESULT_NTF = 163,
        [ProtoEnum(Name = @"MSGID_TABLE_CHAT_NTF", Value = 164)]
        MSGID_TABLE_CHAT_NTF = 164,
        [ProtoEnum(Name = @"MSGID_TEST_REQ", Value = 191)]
        MSGID_TEST_REQ = 191,
        [ProtoEnum(Name = @"MSGID_TEST_ACK", Value = 192)]
        MSGID_TEST_ACK = 192
    }

}
