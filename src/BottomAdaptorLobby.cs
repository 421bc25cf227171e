/*
 * Fits a lobby bottom bar by its own aspect without changing its anchors. Awake always rebuilds
 * the child list from the direct children, discarding any inspector entries, then caches their
 * widgets. Rearrange runs in Start and once more on the first Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottomAdaptorLobby : MonoBehaviour {
	const int originH = 94;
	
	[System.Serializable]
	public class ChildProperty{
		public string objName;
		public int localX;
	}
	public ChildProperty[] childsToArrange;
	
	public UIRoot uiRoot;
	public float topRelative;
	public float aspectMax;
	public float aspectMin;
	
	UIWidget selfWidget;
	Dictionary<string, UIWidget> childWidgets;
	void Awake(){
		childsToArrange = new ChildProperty[transform.childCount];
		Transform child = null;
		for (int i = 0; i < transform.childCount; i++) {
			child = transform.GetChild (i);
			childsToArrange [i] = new ChildProperty ();
			childsToArrange [i].objName = child.name;
			childsToArrange [i].localX = (int)child.localPosition.x;
		}
		childWidgets = new Dictionary<string, UIWidget>();
		foreach( var p in childsToArrange){
			childWidgets[p.objName] = transform.FindChild(p.objName).GetComponent<UIWidget>();
		}
		selfWidget = GetComponent<UIWidget> ();
	}

	void Start ()
	{
		Rearrange ();
	}

	public void Rearrange(){
		if (null == uiRoot)
			uiRoot = UIRoot.FindObjectOfType<UIRoot>();
		float aspectActual=(float)Screen.width/(float)Screen.height;
		float aspectCurr = (float)selfWidget.width / (float)selfWidget.height;
		// Ratio of the widget width to 1136, used in the narrow layout as the children's x and y
		// scale, with z set to 0.
		float curAspectWidget=selfWidget.width*1.0f/1136;
			
		Vector3 lobbyLocalScale=new Vector3(curAspectWidget,curAspectWidget,0);
		
		if (aspectCurr < aspectMin) {
			float factor = aspectCurr / aspectMin;
			
			// Only the height is squeezed; with factor 0.8 the y scale is 0.8 and the y position
			// is 94*0.8/2 - 47 = -9.4.
			transform.localScale = new Vector3(1,factor,0);
			transform.localPosition = new Vector3 (0, originH*factor / 2-47);
			foreach (var p in childsToArrange) {
				UIWidget childWidget = childWidgets [p.objName];
				childWidget.transform.localScale=lobbyLocalScale;//根据不同的精灵框宽度设置本地的缩放
				Vector3 childPos = childWidget.transform.localPosition;
				// Multiplies the fixed aspectMin/aspectMax ratio by factor, so the spacing keeps
				// shrinking as the bar narrows.
				childPos.x = p.localX * aspectMin / aspectMax * factor;
				childWidget.transform.localPosition = childPos;
			}
		} else if (aspectCurr < aspectMax) {
			// adjust child position
			float factor = aspectCurr / aspectMax;
			// In the middle range child x scales by aspectCurr/aspectMax; at aspectMax or above no
			// branch runs, and the bar and its children keep their current transforms.
			foreach (var p in childsToArrange) {
				UIWidget childWidget = childWidgets [p.objName];
				Vector3 childPos = childWidget.transform.localPosition;
				childPos.x = p.localX * factor;
				childWidget.transform.localPosition = childPos;
			}
		}
	}
	/// <summary>
	/// Makes Update call Rearrange exactly once, on the first frame after Start.
	/// </summary>
	bool isInit=false;
	void Update ()
	{
		if(!isInit){
			isInit=true;
			Rearrange ();
		}
	}
}
