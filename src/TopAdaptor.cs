using UnityEngine;
// Scales and positions the object to fit narrower screen aspect ratios
public class TopAdaptor : MonoBehaviour {
	
	
	// Use this for initialization
	void Awake () {
	}
	void Start()
	{
		float standard = (float)Screen.width / (float)Screen.height;
				if (standard < 1.77f)
				{
					float scale = standard / 1.77f;
					transform.localScale = new Vector3(scale, scale, 0);
					Vector3 originalPos = transform.localPosition;
					transform.localPosition = new Vector3(originalPos.x * scale, 12f);
				}
	}
}
