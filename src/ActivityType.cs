/// <summary>
/// Activity kinds; NONE is zero, so it is also the enum's default value.
/// </summary>
public enum ActivityType
{
	NONE = 0,
	PRESENT_SPIN_REMAINNING = 1,
}
