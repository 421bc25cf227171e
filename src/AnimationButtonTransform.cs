/*
 * Holds a public list of button transforms; Start and Update do nothing.
 */
using UnityEngine;

public class AnimationButtonTransform : MonoBehaviour {
	public Transform[] buttonListA;	
	void Start () {
           
	}
	
	void Update () {
	}
}
