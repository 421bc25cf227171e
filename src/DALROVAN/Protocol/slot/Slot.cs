/*
 * Slot-table messages (ids in SlotMsgId): join, quit, per-slot data and spin with their replies,
 * the table notices, and the table chat the client sends.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace DALROVAN.Protocol.slot
{
    /// <summary>
    /// chips, exp and vipPoints are 64-bit longs, while seatno and picID are ints; seatno is the
    /// only key the quit and spin notices use to name a player.
    /// </summary>
    [ProtoContract]
    public class PlayerInfo : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string userId { get; set; }
        [ProtoMember(2, IsRequired = true)] public string nickname { get; set; }
        [ProtoMember(3, IsRequired = true)] public int avatarType { get; set; }
        [ProtoMember(4, IsRequired = true)] public string avatarId { get; set; }
        [ProtoMember(5, IsRequired = true)] public long chips { get; set; }
        [ProtoMember(6, IsRequired = true)] public long exp { get; set; }
        [ProtoMember(7, IsRequired = true)] public long vipPoints { get; set; }
        [ProtoMember(8, IsRequired = true)] public int seatno { get; set; }
        [ProtoMember(9, IsRequired = true)] public int picID { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// Only the machine is named; tableId and seatno come back in SlotJoinTableAck.
    /// </summary>
    [ProtoContract]
    public class SlotJoinTableReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string slotId { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class SlotJoinTableAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        [ProtoMember(2, IsRequired = true)] public int tableId { get; set; }
        [ProtoMember(3, IsRequired = true)] public int seatno { get; set; }
        /// <summary>
        /// This is a repeated field without IsRequired. The initializer gives an empty list when
        /// the ack lists no players, and each tag-4 entry read is appended to it.
        /// </summary>
        [ProtoMember(4)] public List<PlayerInfo> players { get; set; } = new List<PlayerInfo>();
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It carries one newcomer's PlayerInfo, seatno included, to be added beside the players of the
    /// join ack.
    /// </summary>
    [ProtoContract]
    public class SlotJoinTableNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int tableId { get; set; }
        [ProtoMember(2, IsRequired = true)] public PlayerInfo player { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It has no fields, so it names no table and its body is zero bytes.
    /// </summary>
    [ProtoContract]
    public class SlotQuitTableReq : IExtensible
    {
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class SlotQuitTableAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// Only seatno identifies the leaver, so a listener needs the seat-to-player map built from the
    /// join ack and from each join notice.
    /// </summary>
    [ProtoContract]
    public class SlotQuitTableNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int seatno { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It asks for one machine's stored state; the reply's persistData is a JSON string that needs
    /// a second parse after protobuf deserialization.
    /// </summary>
    [ProtoContract]
    public class SlotGetDataReq : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string slotId { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class SlotGetDataAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        // A JSON object string read by the mini-games.
        [ProtoMember(2, IsRequired = true)] public string persistData { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class SlotSpinReq : IExtensible
    {
        /// <summary>
        /// Both fields are int32 varints; protobuf sign-extends a negative int32, so -1 would take
        /// ten bytes on the wire.
        /// </summary>
        [ProtoMember(1, IsRequired = true)] public int betLines { get; set; }
        [ProtoMember(2, IsRequired = true)] public int betUnit { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class SlotSpinAck : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int result { get; set; }
        // JSON: matrix a list of rows of symbol ids, longWins one long per line.
        [ProtoMember(2, IsRequired = true)] public string matrix { get; set; }
        [ProtoMember(3, IsRequired = true)] public string longWins { get; set; }
        /// <summary>
        /// bonusPayout is an int32, while the totals at tags 9 and 10 are longs, so only the totals
        /// can go past 2,147,483,647.
        /// </summary>
        [ProtoMember(4, IsRequired = true)] public int bonusPayout { get; set; }
        [ProtoMember(5, IsRequired = true)] public int freeSpinRemaining { get; set; }
        [ProtoMember(6, IsRequired = true)] public bool isFreeSpin { get; set; }
        [ProtoMember(7, IsRequired = true)] public int payToken { get; set; }
        [ProtoMember(8, IsRequired = true)] public int presentSpinRemaining { get; set; }
        [ProtoMember(9, IsRequired = true)] public long totalLinePayout { get; set; }
        [ProtoMember(10, IsRequired = true)] public long totalMiniGamePayout { get; set; }
        /// <summary>
        /// It defaults to an empty list, as players does, so a spin with no mini-game leaves
        /// gameResults empty rather than null.
        /// </summary>
        [ProtoMember(11)] public List<SlotGameResult> gameResults { get; set; } = new List<SlotGameResult>();
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    // One mini-game result of a spin; resultType names a MiniGameResultType, listData is a JSON int
    // list or "null".
    [ProtoContract]
    public class SlotGameResult : IExtensible
    {
        /// <summary>
        /// Each field has a same-named property on MiniGameResult; resultType and listData are
        /// strings here and need converting to its enum and to a List&lt;int&gt;.
        /// </summary>
        [ProtoMember(1, IsRequired = true)] public int bonusPayout { get; set; }
        [ProtoMember(2, IsRequired = true)] public int lineNum { get; set; }
        [ProtoMember(3, IsRequired = true)] public int multiplier { get; set; }
        [ProtoMember(4, IsRequired = true)] public string name { get; set; }
        [ProtoMember(5, IsRequired = true)] public int resultId { get; set; }
        [ProtoMember(6, IsRequired = true)] public string resultType { get; set; }
        /// <summary>
        /// totalPayout and bonusPayout are int32, matching MiniGameResult's Int32 properties.
        /// </summary>
        [ProtoMember(7, IsRequired = true)] public int totalPayout { get; set; }
        [ProtoMember(8, IsRequired = true)] public string listData { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It is a notice of one seat's spin, with only its bet and win and no matrix, so another
    /// player's reels can't be redrawn from it.
    /// </summary>
    [ProtoContract]
    public class SlotSpinResultNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int tableId { get; set; }
        [ProtoMember(2, IsRequired = true)] public int seatno { get; set; }
        [ProtoMember(3, IsRequired = true)] public long betChips { get; set; }
        [ProtoMember(4, IsRequired = true)] public long winChips { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// It names the speaker by fromUserId, not by seatno, so a listener matches it against
    /// PlayerInfo.userId.
    /// </summary>
    [ProtoContract]
    public class TableChatNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string fromUserId { get; set; }
        [ProtoMember(2, IsRequired = true)] public ChatInfo chatInfo { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    /// <summary>
    /// type is a bare int whose values these contracts don't list; content holds the text as a
    /// length-prefixed string.
    /// </summary>
    [ProtoContract]
    public class ChatInfo : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public int type { get; set; }
        [ProtoMember(2, IsRequired = true)] public string content { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }
}
