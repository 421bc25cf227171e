// Keys of the per-user game counters that the mini-games keep through DataManager.Get/SetGameDataLong.
public static class DataKeys
{
	public const string BoxC_S1 = "BoxC_S1";
	public const string VegasC_S2 = "VegasC_S2";
	public const string Pot_S3 = "Pot_S3";
	public const string Percent_S3 = "Percent_S3";
	public const string StarCount_S4 = "StarCount_S4";
	public const string KeyC_S9 = "KeyC_S9";
	public const string Pot_S9 = "Pot_S9";
	public const string Percent_S9 = "Percent_S9";
}
