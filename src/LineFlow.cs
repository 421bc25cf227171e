/*
 * Moves this object in a repeating loop through waypoints, which are positions local to its
 * parent. init places the object on the first waypoint and starts MoveToWaypoint. Each finished
 * tween calls MoveToWaypoint again, so the moves chain one after another. OnDrawGizmos draws the
 * same route in the editor.
 */
using UnityEngine;
public class LineFlow : MonoBehaviour {
	
	public Vector3[] waypoints;
	private int currentWaypoint;
	public int moveSpeed = 5;
	
	void OnDrawGizmos () {
		int count = waypoints.Length;
		Vector3[] worldWaypoints = new Vector3[count];
		
		for (int i = 0; i < count; i++) {
			// Only the parent's position is added, so gizmo points are the local waypoints shifted
			// into world space.
			worldWaypoints[i] = waypoints[i] + transform.parent.position;
		}
		
		iTween.DrawLineGizmos(worldWaypoints, Color.red);
		iTween.DrawPathGizmos(worldWaypoints, Color.green);
	}

	void OnEnable () { init(); }

	void MoveToWaypoint () {
		// With three waypoints, moves go to indices 0, 1 and 2. Then currentWaypoint becomes 3,
		// which is greater than 2, so init restarts the loop.
		if(currentWaypoint > waypoints.Length-1) {
			init();
		}
		else {
			iTween.MoveTo(gameObject,iTween.Hash("position",waypoints[currentWaypoint],"speed",moveSpeed,"easetype","linear","oncomplete","MoveToWaypoint","islocal",true));
			currentWaypoint++;
		}
	}

	void init () {
		transform.position = waypoints[0]+transform.parent.position;
		currentWaypoint = 0;
		// Stopping any running tween first keeps a re-enable from leaving two chains moving the
		// object.
		iTween.Stop(gameObject);
		MoveToWaypoint(); 
	}
}
