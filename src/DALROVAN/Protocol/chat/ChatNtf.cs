/*
 * The private chat notice (id 1010), shaped as ChatPublicNtf in Chat.cs.
 */
using ProtoBuf;

namespace DALROVAN.Protocol.chat
{
    [ProtoContract]
    public class ChatPrivateNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string fromUserId { get; set; }
        [ProtoMember(2, IsRequired = true)] public ChatInfo chatInfo { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }
}
