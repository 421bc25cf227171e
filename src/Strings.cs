// Texts the screens build from numbers.
public static class Strings
{
	public static string getStringByInt(int value)
	{
		return value.ToString("#,##0");
	}
}
