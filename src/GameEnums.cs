/// <summary>
/// Groups the game's enums for avatars, chat, promotions, language, the leaderboard, lobby item
/// states, logging, win effects, motion, prompts, error codes, slot layouts and slot names. Most
/// start at 0 or 1 and count up in steps of one. The error enums use wider spaced codes, and the
/// socket errors use negative numbers.
/// </summary>
public enum AvatarType
{
    /// <summary>
    /// AvatarType, ChatType and PromptType start at 1, so default(T), which is 0, is not a named
    /// member of them.
    /// </summary>
    DEFAULT = 1,
    USER_DEFINED = 2,
}

public enum ChatType
{
    Voice = 1,
    Text = 2,
    Emoticon = 3,
}

public enum CheckPromoResult
{
    PROMPT = 0,
    PENDING = 1,
    NOTHING = 2,
}

public enum LangType
{
    EN = 0,
    CN = 1,
}

public enum LeaderBoardStatus
{
    VIP = 0,
    COINS = 1,
    LastWeek = 2,
    TODAY = 3,
}

public enum LobbyItemCollectStatus
{
    DownCount = 0,
    Ready = 1,
    Disabled = 2,
}

public enum LobbyItemPromoStatus
{
    DownCount = 0,
}

public enum LobbyItemSlotDownloadFlag
{
    None = 0,
    Wait = 1,
    Downloading = 2,
}

public enum LobbyItemSlotFlag
{
    None = 0,
    Featured = 1,
    Special = 2,
    New = 3,
    Hot = 4,
    ComingSoon = 5,
}

public enum LobbyItemSlotStatus
{
    Active = 0,
    Locked = 1,
}

public enum LobbyItemSocialStatus
{
    Connect = 0,
    Invite = 1,
    Disabled = 2,
}

public enum LogLevel
{
    /// <summary>
    /// Levels rise from ERROR at 0 to DEBUG at 3.
    /// </summary>
    ERROR = 0,
    WARN = 1,
    INFO = 2,
    DEBUG = 3,
}

public enum MoreBonusEffectType
{
    FIVEOFAKIND = 0,
    BIGWIN = 1,
    MEGAWIN = 2,
    JACKPOT = 3,
    FREESPINS = 4,
}

public enum MotionMethod
{
    VELOCITY_BASED_MOTION = 0,
    MOVE_BASED_MOTION = 1,
}

public enum PromptType
{
    BroadCast = 1,
    SystemMessage = 2,
    SystemBroadCast = 3,
}

public enum ProtoErrorCode
{
    /// <summary>
    /// Zero is success and 1 to 3 are general failures. Codes from 101 up are specific to users,
    /// tables and games.
    /// </summary>
    SUCCESS = 0,
    ERR_PROTOCOL = 1,
    ERR_SERVER = 2,
    ERR_STORAGE = 3,
    ERR_NOT_FOUND = 101,
    ERR_NO_TABLE = 102,
    ERR_CHIPS_NOT_ENOUGH = 103,
    ERR_USER_STATE = 104,
    JOIN_TABLE_ERROR = 105,
    VERIFY_REQ_ERROR = 106,
    INIT_GAME_ERROR = 107,
}

public enum SLOTLINE
{
    NOLINE = 0,
    LINE3X5 = 1,
    LINE4X5 = 2,
}

public enum SlotErrorCode
{
    /// <summary>
    /// These codes sit at 200 and 208, apart from the ProtoErrorCode range.
    /// </summary>
    OUT_TIME_ERROR = 200,
    NEED_MORE_MONEY = 208,
}

public enum SlotGameName
{
    /// <summary>
    /// Thirteen slot names numbered 0 to 12 in declaration order.
    /// </summary>
    FRUITFIESTA = 0,
    LUCKYVEGAS = 1,
    PIRATE = 2,
    CANDYMAGIC = 3,
    FORESTADVENTURE = 4,
    CLASSIC7 = 5,
    DIAMOND = 6,
    MYTHSOFGREECE = 7,
    VAMPIRE = 8,
    EGYPT = 9,
    ICEFIRE = 10,
    WITCH = 11,
    s10 = 12,
}

public enum StringEnum
{
    NOT_OPEN = 0,
}

public enum DALROVANSocketError
{
    /// <summary>
    /// Both values are negative, so they cannot clash with the non-negative codes of the other
    /// error enums.
    /// </summary>
    BeginConnectError = -102,
    SocketClosed = -101,
}
