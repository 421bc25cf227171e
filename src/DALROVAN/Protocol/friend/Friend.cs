/*
 * Friend messages (ids in FriendMsgId): search, invite, accept, refuse, list and remove with their
 * replies, and the friend notice.
 */
using ProtoBuf;

namespace DALROVAN.Protocol.friend
{
    /// <summary>
    /// The search names one target by id; the answer comes back as FriendSearchAck, with the match
    /// nested as a FriendUser.
    /// </summary>
    [ProtoContract]
    public class FriendSearchReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string dstUserId { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendUser : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string userId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string nickname { get; set; }
        /// <summary>
        /// With IsRequired, online is written even when false, as the varint 0 under tag 3.
        /// </summary>
        [ProtoMember(3, IsRequired = true)] public bool online { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendSearchAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        /// <summary>
        /// user is a nested message, written length-prefixed under tag 2 of the ack body.
        /// </summary>
        [ProtoMember(2, IsRequired = true)] public FriendUser user { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    // Invite, accept, refuse and remove carry the same two fields.
    [ProtoContract]
    public class FriendInviteReq : IExtensible
    {
        /// <summary>
        /// dstUserId is the other player and myNickname is the sender's display name, sent in the
        /// request beside the id.
        /// </summary>
        [ProtoMember(1, IsRequired = true)] public string dstUserId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string myNickname { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// Accept, refuse and remove repeat the invite's tags and types, so equal values give equal
    /// bytes: dstUserId "a" and myNickname "b" encode as 0A 01 61 12 01 62 in each of the four, and
    /// only the msgId tells them apart.
    /// </summary>
    [ProtoContract]
    public class FriendAcceptReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string dstUserId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string myNickname { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendRefuseReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string dstUserId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string myNickname { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendRemoveReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string dstUserId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string myNickname { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It names by userId the user whose list is wanted; FriendListAck declares only result, so its
    /// body holds no friend entries.
    /// </summary>
    [ProtoContract]
    public class FriendListReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string userId { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// The invite, accept, refuse, list and remove acks all have this one shape, a single required
    /// int result, and like the requests they differ only by message id.
    /// </summary>
    [ProtoContract]
    public class FriendInviteAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendAcceptAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendRefuseAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendListAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class FriendRemoveAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// msgType is a bare int, and these contracts don't list the kinds it stands for.
    /// </summary>
    [ProtoContract]
    public class FriendMsgInfo : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string userId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string nickname { get; set; }
        [ProtoMember(3, IsRequired = true)] public int msgType { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// The notice wraps exactly one FriendMsgInfo in field 1, so the sender's id, the nickname and
    /// the kind of event arrive together.
    /// </summary>
    [ProtoContract]
    public class FriendMessageNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public FriendMsgInfo info { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }
}
