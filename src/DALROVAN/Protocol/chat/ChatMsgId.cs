/*
 * Message ids for chat, numbered in the 1000s. The private request and its ACK are 1001/1002, and
 * the private and public notices sit apart at 1010 and 1020.
 */
using ProtoBuf;
using DALROVAN.Protocol;

namespace DALROVAN.Protocol.chat
{
    [ProtoContract(Name = @"ChatMsgId")]
    public enum ChatMsgId
    {
        [ProtoEnum(Name = @"MSGID_PRIVATE_CHAT_REQ", Value = 1001)]
        MSGID_PRIVATE_CHAT_REQ = 1001,
        [ProtoEnum(Name = @"MSGID_PRIVATE_CHAT_ACK", Value = 1002)]
        MSGID_PRIVATE_CHAT_ACK = 1002,
        [ProtoEnum(Name = @"MSGID_PRIVATE_CHAT_NTF", Value = 1010)]
        MSGID_PRIVATE_CHAT_NTF = 1010,
        [ProtoEnum(Name = @"MSGID_PUBLIC_CHAT_NTF", Value = 1020)]
        MSGID_PUBLIC_CHAT_NTF = 1020

    }

}
