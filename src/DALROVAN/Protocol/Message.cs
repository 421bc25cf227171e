/*
 * The frame body SocketClient sends and reads after its 8-byte size|msgId header: a Head and the
 * serialized request or reply as bytes (left out for a heartbeat).
 */
using ProtoBuf;

namespace DALROVAN.Protocol
{
    [ProtoContract]
    public class Message : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public Head head { get; set; }
        [ProtoMember(2)] public byte[] body { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class Head : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int version { get; set; }
        [ProtoMember(2, IsRequired = true)] public int sequence { get; set; }
        [ProtoMember(3, IsRequired = true)] public int timestamp { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }
}
