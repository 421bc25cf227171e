/*
 * Page indicator: BuildDots clones the "Sprite" child into cnt evenly spaced background dots
 * centred on zero, and Update glides that sprite with SmoothDamp to the dot nearest the scroll
 * bar's value.
 */
using UnityEngine;

public class ScrollDotsCtrl : MonoBehaviour {
	int itemCnt;
	float xoff;
	GameObject dot;
	public UIScrollBar scrollBar;
	public float dotXStep;
	public float BGDotAlpha;
	public float dotMoveTime;
	public int dotCnt;
	public GameObject[] dotGOs;
	Vector3 dotTargetPos;
	Vector3 dotV;
	
	void Awake () {
		dot = transform.FindChild("Sprite").gameObject;
	}
	
	void Update () {
		int curIdx = getProperIdx(scrollBar.value);
		dotTargetPos = new Vector3(xoff + dotXStep*curIdx,0,0);
		dot.transform.localPosition = Vector3.SmoothDamp(dot.transform.localPosition,dotTargetPos,ref dotV, dotMoveTime);
				
	}
		
	int getProperIdx(float par) {
		float best = 2.0f;
		int candidate = 0;
		for(int i =0;i< itemCnt;i++) {
			// Item i sits at i/(itemCnt-1) along the bar. With 5 items and a value of 0.6, the
			// positions are 0, 0.25, 0.5, 0.75 and 1, so index 2 (distance 0.1) wins. With no
			// items the result is 0.
			float dist = Mathf.Abs(par - ((float)i / Mathf.Max(1, itemCnt - 1)));
			if(dist < best) {
				candidate = i;
				best = dist;
			}
		}
		return candidate;
		
	}
	
	public void BuildDots(int cnt) {
		// Centres the row; for example, cnt 3 and step 40 give xoff -40 and dots at -40, 0 and 40.
		xoff = -((cnt -1) * dotXStep)/2.0f;
		itemCnt = cnt;
		for(int i =0;i< cnt;i++) {
			GameObject item = NGUITools.AddChild(this.gameObject, dot);
			item.name =  "BGDot" + i;
			item.transform.localPosition = new Vector3(xoff + dotXStep*i,0,0);
			item.GetComponent<UISprite>().alpha = BGDotAlpha;
		}
	}
	
	public void ClearDots() {
		foreach(Transform item in transform) {
			
			if(item.name.Contains("BGDot"))
				Destroy(item.gameObject);
			
		}
	}
}
