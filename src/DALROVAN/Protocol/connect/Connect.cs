/*
 * Connection messages (ids in ConnectMsgId): session verify, game and app init, the daily-win
 * query, and the daily-win row LeaderBoardUI fills from the web service.
 */
using ProtoBuf;

namespace DALROVAN.Protocol.connect
{
    /// <summary>
    /// IsRequired makes protobuf-net write a field even when it holds its default, so a VerifyReq
    /// always carries tags 1 and 2, each as a length-prefixed string.
    /// </summary>
    [ProtoContract]
    public class VerifyReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string userId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string sessionKey { get; set; }
        /// <summary>
        /// The x field stores any tags the class doesn't declare, so fields added by the other side
        /// are kept and written back on a round-trip.
        /// </summary>
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class VerifyAck : IExtensible
    {
        /// <summary>
        /// result is a plain int status; no enum for its values is bound in these contracts.
        /// </summary>
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class InitGameReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string type { get; set; }
        [ProtoMember(2, IsRequired = true)] public string name { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class InitGameAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It has the same tags and types as InitGameReq, so equal values give identical bytes, and
    /// only the msgId in the frame header tells the two bodies apart.
    /// </summary>
    [ProtoContract]
    public class InitAppReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string type { get; set; }
        [ProtoMember(2, IsRequired = true)] public string name { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class InitAppAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It declares no fields, so its body serializes to zero bytes and its meaning rests on its
    /// message id alone.
    /// </summary>
    [ProtoContract]
    public class GetDailyWinReq : IExtensible
    {
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class DailyWinItem : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string userId { get; set; }
        /// <summary>
        /// dailyWins is an int32, unlike PlayerInfo's long chips, so it holds at most
        /// 2,147,483,647.
        /// </summary>
        [ProtoMember(2, IsRequired = true)] public int dailyWins { get; set; }
        [ProtoMember(3, IsRequired = true)] public string nickname { get; set; }
        [ProtoMember(4, IsRequired = true)] public int picID { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }
}
