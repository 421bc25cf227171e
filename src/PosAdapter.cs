/*
 * On enable, narrower screens scale x by aspect over 1.77, e.g. 4:3 gives about 0.75; z becomes
 * zero.
 */
using UnityEngine;

public class PosAdapter : MonoBehaviour {

	void OnEnable () {
		float radio = (float)Screen.width / (float)Screen.height;
		if(radio < 1.77f){
			float fScale = radio / 1.77f;
			Vector3 pos = this.transform.localPosition;
			this.transform.localPosition = new Vector3(pos.x * fScale, pos.y);
		}
	}
	
	void Update () {
	}
}
