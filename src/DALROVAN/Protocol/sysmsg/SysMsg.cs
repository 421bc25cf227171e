/*
 * System notices (ids in SysMsgId): a player's large win, shown as a marquee, and a popup text.
 */
using ProtoBuf;

namespace DALROVAN.Protocol.sysmsg
{
    [ProtoContract]
    public class SysUserWinLargeChipsNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string nickname { get; set; }
        [ProtoMember(2, IsRequired = true)] public long winchips { get; set; }
        [ProtoMember(3, IsRequired = true)] public string gamename { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }

    [ProtoContract]
    public class SysPopupMessageNtf : IExtensible
    {
        [ProtoMember(1, IsRequired = true)] public string msg { get; set; }
        IExtension x; IExtension IExtensible.GetExtensionObject(bool c) => Extensible.GetExtensionObject(ref x, c);
    }
}
