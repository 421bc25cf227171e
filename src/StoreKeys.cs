/*
 * Collects string keys for user, lobby, shop, promo, log and miscellaneous entries, along with
 * share text, link and app-id constants. It also holds a few mutable static flags that the whole
 * app shares. Changing a key's value changes which entry all code using that key reads or writes.
 */
using UnityEngine;

public static class StoreKeys
{
	/// <summary>
	/// Short category keys; being const, their values are compiled into each caller, so callers
	/// built separately keep the old value until they are rebuilt.
	/// </summary>
	public const string LOBBY = "lb";
	public const string USER = "usr";
	public const string SHOP = "sp";
	public const string PROMO = "prm";
	/// <summary>
	/// Log keys are full lowercase words, unlike the abbreviated category keys above.
	/// </summary>
	public const string LOG_KEY_VERIFY = "verify";
	public const string LOG_KEY_CHIP_EXP = "chip_exp";
	public const string LOG_KEY_EXTRA_CONF = "extra_conf";
	public const string LOG_KEY_MERGED = "merged";
	
	/// <summary>
	/// Details of the last signed-in user are kept under three separate keys: the id, the token,
	/// and whether that login was used.
	/// </summary>
	public const string LAST_USER_FB_ID = "last_user_fbid";
	public const string LAST_USER_FB_TOKEN = "last_user_fbtoken";
	public const string LAST_USER_USE_FB = "last_user_use_fb";
	/// <summary>
	/// Miscellaneous keys for per-user counters and timestamps; the key string is all that links
	/// each writer to its readers.
	/// </summary>
	public const string MISC_KEY_FIRST_LAUNCH = "first_launch";
	public const string MISC_KEY_LOGIN_DAY = "login_day";
	public const string MISC_KEY_LAST_LOGIN_TIME = "last_login_time";
	public const string MISC_KEY_GUEST_NAME = "guest_name";
	public const string MISC_KEY_FIRST_KEEP_LOGIN_TIME = "first_keep_login_time";
	public const string MISC_KEY_CONTINUE_LOGIN_DAYS = "continue_login_days";
	public const string MISC_KEY_EXCEPTION = "exception";
	public const string MISC_KEY_INVITE_TIMES_IN_MINISHOP = "invite_times_in_minishop";
	//for invite reward
	public const string MISC_KEY_INVITE_TIMES = "max_invite_times";
	public const string MISC_KEY_INVITE_SPINS_PER = "per_invite_spins";
	public const string MISC_KEY_INVITE_BONUS_TIMES = "invite_bonus_times";
	public const string MISC_KEY_INVITE_BONUS = "invite_bonus";
	//for invite level up
	public const string MISC_KEY_INVITE_BONUS_TIMES_IN_GAME = "invite_bonus_times_in_game";
	public const string MISC_KEY_INVITE_BONUS_IN_GAME = "invite_bonus_in_game";
	
	/// <summary>
	/// These two keys have no MISC_KEY prefix, but they are plain string keys like the rest.
	/// </summary>
	public const string KEY_NEW_USER_FREE_CNT = "new_user_free_cnt";
	
	public const string KEY_NEW_USER_FLAG = "new_user_flag";
	
	public const string MISC_KEY_RATE_TIMES = "rate_times";
	public const string MISC_KEY_IS_RATE_POPUP = "is_rate_popup";
	public const string MISC_KEY_NEW_USER_COINS = "new_user_coins";
	public const string MISC_KEY_INVITE_CODE = "user_invite_code";
	public const string MISC_KEY_GIFT_CODE_ACTIVE_TIME = "gift_code_active_time";
	public const string MISC_KEY_GIFT_CODE_DAILY_COUNT = "gift_code_daily_count";
	public const string MISC_KEY_DAILY_FREE_COINS_COUNT = "daily_free_coins_count";//每日FREE赠送coins骰子次数
	
	public const string MISC_KEY_PLAYED_SLOTS = "played_slot";//玩过的Slot

	public const string MISC_KEY_INVITE_ALL = "invite_all";
	
	public const string MISC_KEY_JACKPOT_VALUE = "jackpot_value";
	/// <summary>
	/// Unlike most keys, these values are upper case, and the exact casing is part of the key.
	/// </summary>
	public const string MISC_KEY_PROMO_EXP_TIME = "PROMO_EXP_TIME";
	
	public const string MISC_KEY_MONTHLY_RANK = "MONTHLY_RANK";
	public const string MISC_KEY_WEEKLY_RANK = "WEEKLY_RANK";
	
	//VIP System
	public const string MISC_KEY_DAILY_WIN = "DAILY_WIN";
	public const string MISC_KEY_VIP_POINTS_RANK = "VIP_POINTS_RANK";
	
	/// <summary>
	/// Slot type identifier, kept with the other shared strings.
	/// </summary>
	public const string SLOT_TYPE = "slot";

	/// <summary>
	/// User-facing share text; editing it changes only what is shown or posted and affects no key
	/// lookups.
	/// </summary>
	public const string linkName = "I just won super prize in Vegas Casino, let my friends come and share my luck.";
	public const string linkCaption = "Vegas Casino Slots";
	public const string linkDescription = "Join Vegas Casino by Facebook Connect and claim 10000 free coins now.";
	public const string picUrl = "http://slot.vendor.example/static/feed.jpeg";

	public const string rankLinkName = "I got over rank #, can you beat me?";

	public const string rankLinkName2 = "It's so hard to get over a rank, wanna have a try?!";
	public const string appURL = "market://details?id=YOUR_ANDROID_PACKAGE_ID";
	public const string contectUS_Url = "https://www.facebook.com/ExampleSlotsPage/";
	public const  string iosAppId = "YOUR_IOS_APP_ID";
	public const string tournamentTitle = "-Minutes Tournament";

	
	//增加RatePopup状态读取及保存
	public static bool isRatePopup = false;

	/// <summary>
	/// Unlike the constants above, these statics are mutable process-wide state: any code can set
	/// them, and each starts false on every launch.
	/// </summary>
	public static bool isVipPrivPopup = false;

	public static bool isNotShowPromo = false;
	public static bool isNotShowProfileUI = false;

	/// <summary>
	/// Static but not const, so it can be reassigned at runtime, and every reader sees the new
	/// value.
	/// </summary>
	public static string prefixBuiltInPic = "pic";
}
