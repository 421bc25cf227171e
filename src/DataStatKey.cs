/// <summary>
/// String keys under which per-user statistics and stored values are saved; StatGameData reads and
/// writes counters through DataStoreAgent with them, and the week-day key holds the date string
/// marking the current statistics week.
/// </summary>
public class DataStatKey 
{

    //AVG
    public const string DATA_KEY_NUMBER_OF_JACKPOT = "numberOfJackpot";
    public const string DATA_KEY_NUMBER_OF_MEGAWIN = "numberOfMegawin";
    public const string DATA_KEY_BIGGERESTWIN = "numberOfBiggestWin";
    public const string DATA_KEY_TOTALWIN_OF_THIS_WEEK = "numberOfTotalwinOfThisWeek";
    public const string DATA_KEY_DALROVAN_WEEK_DAY = "DALROVANWeekDay";
    public const string DATA_KEY_CLAIMED_IDS = "Claimed_IDs";
    public const string DATA_KEY_INIVITED_BY = "Invited_by";
    public const string DATA_KEY_GIFT_CODE = "Gift_code";
    public const string DATA_KEY_GIFT_CODE_MESSAGE = "Gift_Message";
    

	public DataStatKey ()
	{
	}
}
