/*
 * At start, copies pointPostion into path and tweens this object along that path in parent-local
 * space. It takes flyTime seconds per pass and loops forever.
 */
using UnityEngine;

public class selfFlyOnPath : MonoBehaviour {

	public Vector3[] pointPostion;
	Vector3[] path;
	public float flyTime = 1f;

	void Start () {
		FlowPath();
	}	

	void FlowPath () {
		int i = pointPostion.Length;
		path = new Vector3[i];
		for(int j=0;j<i;j++){
			path[j] = pointPostion[j];
		}
		// With movetopath false, the object starts on the path instead of first travelling to its
		// first point.
		iTween.MoveTo(gameObject,iTween.Hash("path",path,"easetype",iTween.EaseType.linear,"time",flyTime,"looptype",iTween.LoopType.loop,"islocal",true,"movetopath",false));
		Debug.Log(iTween.PathLength(path));
	}

	void FlowLine () {
		int i = pointPostion.Length;
		path = new Vector3[i];
		iTween.MoveTo(gameObject,iTween.Hash("position",path,"time",flyTime,"easetype",iTween.EaseType.linear,"looptype",iTween.LoopType.loop));
	}


}
