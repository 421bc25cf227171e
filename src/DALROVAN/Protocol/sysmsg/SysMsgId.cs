/*
 * Ids for two system notices, a large-chips win and a popup message, at 1051 and 1052.
 */
using ProtoBuf;
using DALROVAN.Protocol;

namespace DALROVAN.Protocol.sysmsg
{
    [ProtoContract(Name = @"SysMsgId")]
    public enum SysMsgId
    {
        [ProtoEnum(Name = @"MSGID_WIN_LARGE_CHIPS_NTF", Value = 1051)]
        MSGID_WIN_LARGE_CHIPS_NTF = 1051,
        [ProtoEnum(Name = @"MSGID_POPUP_MSG_NTF", Value = 1052)]
        MSGID_POPUP_MSG_NTF = 1052

    }
}
