/*
 * Turns a passed GameObject on or off; both methods do nothing when given null.
 */
using UnityEngine;

public class FxActave : MonoBehaviour
{

	public FxActave()
	{
	}

	public void ToActive(GameObject go)
	{
		if (go != null)
		{
			go.SetActive(true);
			return;
		}

	}

	public void ToDiactive(GameObject go)
	{

	
		if (go != null)
		{
			go.SetActive(false);
			return;
		}
	}
}
