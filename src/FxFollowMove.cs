/*
 * Flies an effect object along a four-point curved path between a start transform and an end
 * transform. Both points are shifted by their own offsets and by the camera transform's position.
 * The two inner control points sit at fractions Fly_startX and Fly_endX along the straight line.
 * Each is lifted upward by the start–end distance times FlyStartCurve or FlyEndCurve. iTween then
 * moves the object through all four points at linear pace over FlyTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FxFollowMove : MonoBehaviour {

		[SerializeField] private GameObject							FxFollowPerfabs;
		[SerializeField] private Vector3								flyStartPositionOffset;
		[SerializeField] private Vector3								flyEndPositionOffset;
		[SerializeField] private Transform							FlyStartPosition;
		[SerializeField] private Transform							FlyEndPosition;
		[SerializeField] private Transform							targetFxCamera;
		[SerializeField] private float										Fly_startX							=			0.0f;					//Bullet start point X
		[SerializeField] private float										Fly_endX							=			0.0f;					//Bullet end point X
		[SerializeField] private float										FlyStartCurve					=			0.0f;					//Bullet curve start
		[SerializeField] private float										FlyEndCurve						=			0.0f;					

		[SerializeField] private float										FlyTime								=			0.0f;


		void Start () { StartCoroutine(FlyFlowEffects()); }
	
		void Update () {}

		IEnumerator FlyFlowEffects(){
				Vector3[] 	path		=	new 		Vector3[4];
				path[0]					=			FlyStartPosition.position+flyStartPositionOffset+targetFxCamera.position;
				//Start point
				path[3]					=			FlyEndPosition.position+flyEndPositionOffset+targetFxCamera.position;		
				//End point
// Distance between End & Start 
				float dist				=			Vector3.Distance(path[0],path[3]);
				// Example: distance 10, Fly_startX 0.25 and FlyStartCurve 0.5 put this point a
				// quarter of the way along, raised 5 units.
				path[1]					= 		Vector3.Lerp(path[0],path[3],Fly_startX)+Vector3.up*dist*FlyStartCurve;
				path[2]					= 		Vector3.Lerp(path[0],path[3],Fly_endX)+Vector3.up*dist*FlyEndCurve;

				iTween.MoveTo(FxFollowPerfabs,iTween.Hash("path",path,
																						"time",FlyTime,
																						"easetype",iTween.EaseType.linear));
				yield return 			new WaitForSeconds(FlyTime);
		}
}
