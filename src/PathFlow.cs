/*
 * Spawns flyObjectPrefab as a sibling of this object at upLeft. It then tweens that copy around
 * the four corner points in a rectangle, taking flyTime seconds per lap and repeating forever.
 * Start must run Initialization before the coroutine, because FlowX moves the spawned copy.
 */
using UnityEngine;
using System.Collections;

public class PathFlow : MonoBehaviour {

	public Vector3 upLeft;
	public Vector3 upRight;
	public Vector3 downLeft;	
	public Vector3 downRight;
	public GameObject flyObjectPrefab;

	bool endFly = false;
	GameObject flyGO;

	public float flyTime = 1f;
	public int size = 5;
	public bool flyLoop = true; 

	void Start () {
		Initialization();
		StartCoroutine(loopFly(flyTime));
	}

	void Update () {
		
	}

	IEnumerator loopFly (float waitTime) {
		FlowX();
		// endFly turns true once one lap's time has passed, but the looping tween keeps running.
		yield return new WaitForSeconds(waitTime);
		endFly = true;
	}

	void Initialization () {
 		flyGO = Instantiate(flyObjectPrefab) as GameObject;
		flyGO.transform.parent = transform.parent;
		flyGO.transform.position = upLeft;
	}

	void FlowX () {
		// All five slots get set, ending back on upLeft so each lap closes on its
		// start.
		Vector3[] path = new Vector3[5];
			path[0] = upLeft;
			path[1] = upRight;
			path[2] = downRight;
			path[3] = downLeft;
			path[4] = upLeft;
			
		iTween.MoveTo(flyGO,iTween.Hash("path",path,"time",flyTime,"easetype",iTween.EaseType.linear,"looptype",iTween.LoopType.loop));
		
	}


}
