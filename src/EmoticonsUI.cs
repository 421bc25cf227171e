using UnityEngine;

public class EmoticonsUI : MonoBehaviour
{
	public void OnClose()
	{
		gameObject.SetActive(false);
		Destroy(this.gameObject);
	}
	
	// Use this for initialization
	void Start()
	{
	
	}
	
}
