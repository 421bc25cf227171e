/// <summary>
/// Holds a currency name and a nullable usd_rate value.
/// </summary>
public class CurrencyInfo
{
    public string name;
    public float? usd_rate;

    public CurrencyInfo()
    {
    }
}
