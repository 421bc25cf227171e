/*
 * Helpers that create effect prefabs under a camera's transform and move them along curved iTween
 * paths. CreateParticle places one instance at once. The FlyFlowEffects coroutines place an
 * instance, move it along a path for a set time, and then call a callback. GetPathVectors builds
 * the arc those moves follow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour {
	public static GameObject CreateParticle(GameObject prefeb, GameObject cameraGO, Vector3 pos, Vector3 scale, bool isLocalPos) {
		GameObject particle = (GameObject)Instantiate(prefeb);
		// Parenting to the camera object puts the effect in that camera's hierarchy before its
		// position is set.
		particle.transform.parent = cameraGO.transform;
		if(isLocalPos) {
			particle.transform.localPosition = pos;
		} else {
			particle.transform.position = pos;
		}
		particle.transform.localScale = scale;
		particle.SetActive(true);
		return particle;
	}

	public static IEnumerator FlyFlowEffects(GameObject prefeb, GameObject cameraGO, Vector3 pos, Vector3 scale, Vector3[] path, float during, System.Action endAction) {
		GameObject star = (GameObject)Instantiate(prefeb);
		// The instance stays inactive while it is parented, placed and scaled, so it shows up
		// already at its start point.
		star.SetActive(false);
		star.transform.parent = cameraGO.transform;
		star.transform.position = pos;
		star.transform.localScale = scale;
		star.SetActive(true);
		iTween.MoveTo(star, iTween.Hash("path", path, "time", during, "easetype", iTween.EaseType.linear));
		// The wait matches the tween time, so endAction runs about when the move ends.
		yield return new WaitForSeconds(during);
		if(endAction != null) endAction();
	}
	public static IEnumerator FlyFlowEffectsLocalPos(GameObject prefeb, GameObject cameraGO, Vector3 pos, Vector3 scale, Vector3[] path, float during, System.Action endAction) {
		GameObject star = (GameObject)Instantiate(prefeb);
		star.SetActive(false);
		star.transform.parent = cameraGO.transform;
		star.transform.localPosition = pos;
		star.transform.localScale = scale;
		star.SetActive(true);
		iTween.MoveTo(star, iTween.Hash("path", path, "time", during, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(during);
		if(endAction != null) endAction();
	}
	
	/// <summary>
	/// Example with size 4: i=1 gives t=0, a point halfway along raised by 0.1 of the distance, and
	/// i=2 gives t=1, a point at 0.8 raised by 0.05. Max(1, size-3) keeps t defined when size is 3.
	/// Size must be at least 2 for both end points to stay in place.
	/// </summary>
	public static Vector3[] GetPathVectors(Vector3 startPos, Vector3 endPos, int size = 4, float startCurve = 0.5f, float endCurve = 0.8f, float statOffset = 0.1f, float endOffset = 0.05f) {
		Vector3[] path = new Vector3[size];
		path[0] = startPos;
		path[size - 1] = endPos;
		float distance = Vector3.Distance(startPos, endPos);
		for(int i = 1; i < size - 1; i++) {
			float t = (float)(i - 1) / Mathf.Max(1, size - 3);
			path[i] = Vector3.Lerp(startPos, endPos, Mathf.Lerp(startCurve, endCurve, t)) + Vector3.up * distance * Mathf.Lerp(statOffset, endOffset, t);
		}
		return path;
	}
}
