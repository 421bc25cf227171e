/// <summary>
/// Mutable holder for an int, so several owners can share and change one value.
/// </summary>
public class RefInt
{
	public int i;

	public RefInt(int value){
		i = value;
	}
}
