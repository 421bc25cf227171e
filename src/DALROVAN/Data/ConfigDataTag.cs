/*
 * Holds the string keys used to look up machine configuration and stored game data. The groups
 * cover basic machine fields, bet and win levels, pay tables and reels, bonus chances, mini-game
 * triggers and prizes, and the present-spin activity. ActivityEngine uses PRESENTUSERFREECOUNT,
 * L_free_spins and FREESPININFODATA through DataManager, and Classic7SlotEngine reads the "wheel"
 * mini-game.
 */
namespace DALROVAN.Data
{
    public sealed class ConfigDataTag
    {   
        // basic
        public const string ID = "id";
        public const string NAME = "name";
        public const string LEVEL = "level";

        // bet type
        public const string BETSPERLINE = "betsPerLine";
        public const string AUTO = "auto";
        public const string WINS = "wins";
        /// <summary>
        /// The constant is named WINS_MEGA, but its key string is "meta", and the string is what
        /// lookups match.
        /// </summary>
        public const string WINS_MEGA = "meta";
        public const string WINS_HUGE = "huge";
        public const string WINS_BIG = "big";

        // paytable
        public const string PAYTABLE = "payTable";
        public const string PAYLINES = "payLines";
        public const string REELS = "reels";
        public const string FREESPINREELS = "freeSpinReels";
        public const string DONTSHUFFLE = "dontShuffle";

        // bonus chances/count
        public const string SCATTERTOBOX = "scatterToBox";
        public const string SCATTER = "scatter";
        public const string BONUS = "bonus";
        public const string GIFT = "gift";
        public const string BOX = "box";
        public const string MUSTONACTIVEPAYLINE = "mustOnActivePayLine";

        // trigger
        public const string TRIGGER = "trigger";
        public const string MINIGAME = "miniGame";
        public const string COUNT = "count";
        public const string COLLECT = "collect";
        public const string PERCENT = "percent";
        public const string PRIZE = "prize";
        public const string WHEEL = "wheel";
        public const string GIFTBOX = "giftBox";
        public const string DOND = "dond";
        public const string FREEPLAY = "freePlay";
        public const string FINDGHOST = "findGhost";
        public const string PRIZEPOT = "prizePot";

        //!! 添加 bug list data 中的活动奖励 S !!//
        public const string NEWUSERFREECOUNT = "new_user_free_cnt";
        /// <summary>
        /// Key for the stored stock of present spins, which ActivityEngine reads, adds to and
        /// lowers.
        /// </summary>
        public const string PRESENTUSERFREECOUNT = "present_user_free_cnt";
        public const string L_max_Multiple = "L_max_Multiple";
        /// <summary>
        /// Key for the inter-scene parameter that caps present spins per day.
        /// </summary>
        public const string L_free_spins = "L_free_spins";
        /// <summary>
        /// Key for the packed long holding the day in bits above 16 and that day's used count in
        /// the low 16 bits.
        /// </summary>
        public const string FREESPININFODATA = "free_spin_info_data";
        //!! 添加 bug list data 中的活动奖励 E !!//
    }
}
