/*
 * Draws a single IMGUI test button labelled "Free Coins" at a fixed screen rectangle.
 */
using UnityEngine;

public class MessageTest : MonoBehaviour {
	
	void OnGUI ()
	{
		if (GUI.Button(new Rect(100,100,200,60),"Free Coins")) {
		}
	}
}
