/// <summary>
/// Holds a single integer login result code constant, USE_FB, valued 2002.
/// </summary>
public class LoginRetcode {
	public const int USE_FB = 2002;
}
