/*
 * Stretches a bottom bar widget to the UI root's width and picks one of three layouts from the
 * bar's width-to-height aspect. Awake records each child's name and starting x and caches its
 * widget. The names and x values come from the inspector list, or from every direct child when
 * that list is empty. Start saves the starting y and calls Rearrange, which is public and can be
 * called again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottomAdaptor : MonoBehaviour {
	/// <summary>
	/// Base bar height used by the narrow layout; with factor 0.8 the bar's y becomes startPosY -
	/// 57 + 115*0.8/2, that is startPosY - 11.
	/// </summary>
	const int originH = 115;

	[System.Serializable]
	public class ChildProperty{
		public string objName;
		public int localX;
	}
	/// <summary>
	/// Each localX is the base x that every layout scales from, so repeated Rearrange calls never
	/// compound earlier scaling.
	/// </summary>
	public ChildProperty[] childsToArrange;

	public UIRoot uiRoot;
	public float topRelative;
	public float aspectMax;
	public float aspectMin;

	UIWidget selfWidget;
	Dictionary<string, UIWidget> childWidgets;
	float startPosY;
	void Awake(){
		if (childsToArrange.Length == 0) {
			childsToArrange = new ChildProperty[transform.childCount];
			Transform child = null;
			for (int i = 0; i < transform.childCount; i++) {
				child = transform.GetChild (i);
				childsToArrange [i] = new ChildProperty ();
				childsToArrange [i].objName = child.name;
				childsToArrange [i].localX = (int)child.localPosition.x;
			}
		}
		childWidgets = new Dictionary<string, UIWidget>();
		foreach( var p in childsToArrange){
			// Keys are object names, so two entries with the same name leave only the last widget
			// assigned.
			childWidgets[p.objName] = transform.FindChild(p.objName).GetComponent<UIWidget>();
		}

		selfWidget = GetComponent<UIWidget> ();
	}
	void Start ()
	{
		// Captured once, so every later Rearrange places the narrow layout relative to the same
		// base y.
		startPosY = transform.localPosition.y;
		Rearrange ();
	}

	public void Rearrange(){
		if (null == uiRoot)
			uiRoot = UIRoot.FindObjectOfType<UIRoot>();
		selfWidget.leftAnchor.target = uiRoot.transform;
		selfWidget.leftAnchor.relative = 0;
		selfWidget.leftAnchor.absolute = 0;
		selfWidget.rightAnchor.target = uiRoot.transform;
		selfWidget.rightAnchor.relative = 1;
		selfWidget.rightAnchor.absolute = 0;

		// Applies the new left and right anchors, so width and height reflect the stretched bar
		// before the aspect is measured.
		selfWidget.ResetAndUpdateAnchors ();
		float aspectCurr = (float)selfWidget.width / (float)selfWidget.height;
		// Example: an 800x200 bar gives aspect 4; with aspectMin 5 the factor is 0.8, and the
		// whole bar is scaled to 80 percent instead of being anchored.
		if (aspectCurr < aspectMin) {
			float factor = aspectCurr / aspectMin;
			selfWidget.topAnchor.target = null;
			selfWidget.bottomAnchor.target = null;
			// Top and bottom anchors are detached so that anchoring does not override the manual
			// scale and position set below.
			selfWidget.ResetAnchors ();
			transform.localScale = Vector3.one * factor;
			transform.localPosition = new Vector3 (0, startPosY - 57 + originH*factor / 2);
			foreach (var p in childsToArrange) {
				UIWidget childWidget = childWidgets [p.objName];
				Vector3 childPos = childWidget.transform.localPosition;
				// Spacing uses the fixed ratio aspectMin/aspectMax, the same spacing the middle
				// layout reaches at its lower limit.
				childPos.x = p.localX * (aspectMin / aspectMax);
				childWidget.transform.localPosition = childPos;
			}
		} else if (aspectCurr < aspectMax) {
			selfWidget.topAnchor.target = uiRoot.transform;
			selfWidget.topAnchor.relative = topRelative;
			selfWidget.topAnchor.absolute = 0;
			selfWidget.bottomAnchor.target = uiRoot.transform;
			selfWidget.bottomAnchor.relative = 0;
			selfWidget.bottomAnchor.absolute = 0;

			// adjust child position
			float factor = aspectCurr / aspectMax;
			// The bar stays at full scale, anchored to topRelative of the root height, and child x
			// shrinks linearly: with aspect 5 and aspectMax 6, a child at 120 moves to 100.
			foreach (var p in childsToArrange) {
				UIWidget childWidget = childWidgets [p.objName];
				Vector3 childPos = childWidget.transform.localPosition;
				childPos.x = p.localX * factor;
				childWidget.transform.localPosition = childPos;
			}
		} else {
			selfWidget.topAnchor.target = uiRoot.transform;
			selfWidget.topAnchor.relative = topRelative;
			selfWidget.topAnchor.absolute = 0;
			selfWidget.bottomAnchor.target = uiRoot.transform;
			selfWidget.bottomAnchor.relative = 0;
			selfWidget.bottomAnchor.absolute = 0;

			// set child to origin position
			foreach (var p in childsToArrange) {
				UIWidget childWidget = childWidgets [p.objName];
				Vector3 childPos = childWidget.transform.localPosition;
				childPos.x = p.localX;
				childWidget.transform.localPosition = childPos;
			}
		}

		arrangeChildren ();
	}

	void arrangeChildren ()
	{
	}
	
	void Update ()
	{
	}
}
