/*
 * Moves a highlight dot along a row of faint background dots to follow a scroll bar's value. Awake
 * clones dotCnt copies of the child "Sprite" as the background, and Update eases the original dot
 * toward the nearest slot.
 */
using UnityEngine;

public class ScrollIndicateDotsCtrl : MonoBehaviour {

	public UIScrollBar scrollBar;
	int itemCnt;
	public float dotXStep;
	float xoff;
	GameObject dot;
	
	public float BGDotAlpha;
	public float dotMoveTime;
	public int dotCnt;
	
	private Vector3 dotTargetPos;
	private Vector3 dotV;
	void Awake () {
		dot = this.transform.FindChild("Sprite").gameObject;
		BuildDots(dotCnt);
	}

	void Update () {
 
		int idx = getProperIdx(scrollBar.value);
		dotTargetPos = new Vector3(xoff+dotXStep*idx, 0, 0);
		dot.transform.localPosition = Vector3.SmoothDamp(dot.transform.localPosition, dotTargetPos, ref dotV, dotMoveTime);
	}
	
	/// <summary>
	/// Picks the slot i/(itemCnt-1) closest to par: with 5 items and a value of 0.6, slot 2 at 0.5
	/// wins over slot 3 at 0.75.
	/// </summary>
	int getProperIdx(float par){
		float minx = 2.0f;
		int ret = 0;
		for(int i = 0; i < itemCnt; i++){
			float cur = Mathf.Abs(par - (float)i/(float)(itemCnt-1));
			if(cur < minx) {
				ret = i;
				minx = cur;
			}
		}
		return ret;
	}
	

	public void BuildDots(int cnt){
 
		// Centers the row, so 4 dots with a step of 20 sit at -30, -10, 10 and 30.
		xoff = -(cnt-1)*dotXStep/2;
		itemCnt = cnt;
		for(int i = 0; i < cnt; i++){
			GameObject dotl = NGUITools.AddChild(gameObject, dot);
			dotl.name = "BGDot"+i;
			dotl.transform.localPosition = new Vector3(xoff + dotXStep*i, 0, 0);
			dotl.GetComponent<UISprite>().alpha = BGDotAlpha;
		}
	}

	public void ClearDots(){
		foreach(Transform ct in this.transform){
			if(ct.name.Contains("BGDot"))
				Destroy(ct.gameObject);
		}
	}
}
