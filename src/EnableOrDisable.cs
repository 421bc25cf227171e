/*
 * Switches a GameObject on and off while restarting its NGUI tweens: OnSwitch reverses the alpha,
 * scale and position tweens and deactivates the object, and reactivation runs OnEnable, which
 * plays them forward from the start. The two serialized objects serve only as on/off flags checked
 * for null. The four Reverse-Disable methods deactivate the object once a tween's value is back at
 * its from value.
 */
using UnityEngine;

////------------controller-----------
//启动物体，走enable 方法
public class EnableOrDisable : MonoBehaviour {
	[SerializeField] private GameObject _onEnablGO;
	[SerializeField] private GameObject _onDisableGO;
	
	public EnableOrDisable(){
	}
	public void OnSwitch(){
		if (this.gameObject.activeSelf == true){
			bool reversing = false;
			if (_onDisableGO != null){
				// Each tween is enabled, reset and reversed the same way, and a tween type that is
				// absent is skipped.
				if (null != this.GetComponent<TweenAlpha>()){
					this.GetComponent<TweenAlpha>().enabled = true;
					
					this.GetComponent<TweenAlpha>().ResetToBeginning();
					EventDelegate.Add(this.GetComponent<TweenAlpha>().onFinished, OnReverseFinished, true);
					this.GetComponent<TweenAlpha>().PlayReverse();
					reversing = true;
				}
				if (null != this.GetComponent<TweenScale>()){
					this.GetComponent<TweenScale>().enabled = true;
					this.GetComponent<TweenScale>().ResetToBeginning();
					EventDelegate.Add(this.GetComponent<TweenScale>().onFinished, OnReverseFinished, true);
					this.GetComponent<TweenScale>().PlayReverse();
					reversing = true;
				}
				if (null != this.GetComponent<TweenPosition>()){
					this.GetComponent<TweenPosition>().enabled = true;
					this.GetComponent<TweenPosition>().ResetToBeginning();
					EventDelegate.Add(this.GetComponent<TweenPosition>().onFinished, OnReverseFinished, true);
					this.GetComponent<TweenPosition>().PlayReverse();
					reversing = true;
				}
			}
			if (!reversing){
				this.gameObject.SetActive(false);
			}
			Debug.Log("---------------------");
		}
		else{
			this.gameObject.SetActive(true);
		}
	}
	void OnDisable(){
		Debug.Log("script was removed");
	}
	private void OnReverseFinished(){
		if (null != this.GetComponent<TweenAlpha>() && this.GetComponent<TweenAlpha>().enabled) return;
		if (null != this.GetComponent<TweenScale>() && this.GetComponent<TweenScale>().enabled) return;
		if (null != this.GetComponent<TweenPosition>() && this.GetComponent<TweenPosition>().enabled) return;
		this.gameObject.SetActive(false);
	}
	void OnEnable() {
		if (_onEnablGO != null){
		
			// When a UIPlayTween exists it drives the whole entrance with Play(false), and the
			// return skips the individual tweens below.
			if (null != this.GetComponent<UIPlayTween>()){
				UIPlayTween tween = this.GetComponent<UIPlayTween>();
				tween.Play(false);
				return;
			}
			if (null != this.GetComponent<TweenAlpha>()){
			this.GetComponent<TweenAlpha>().enabled = true;
				
				this.GetComponent<TweenAlpha>().ResetToBeginning();
				this.GetComponent<TweenAlpha>().PlayForward();
			}
			if (null != this.GetComponent<TweenScale>()){
				this.GetComponent<TweenScale>().enabled = true;
				this.GetComponent<TweenScale>().ResetToBeginning();
				this.GetComponent<TweenScale>().PlayForward();
			}
			if (null != this.GetComponent<TweenPosition>()){
				this.GetComponent<TweenPosition>().enabled = true;
				this.GetComponent<TweenPosition>().ResetToBeginning();
				this.GetComponent<TweenPosition>().PlayForward();
			}
		}
		Debug.Log("script was enabled");
		
	}
	



	public void OnScaleReverseDisable(){
		
		if (this.gameObject.GetComponent<TweenScale>() == null){
			Debug.Log("没有TweenScale");
			return;
		}
		TweenScale tween = this.gameObject.GetComponent<TweenScale>();
		// Unity compares Vector3 values with a small tolerance, so a scale that ended on from
		// counts; e.g. a scale tween from (0,0,0) to (1,1,1) deactivates after playing back to
		// zero, not after reaching one.
		if (this.gameObject.transform.localScale == tween.from){
			this.gameObject.SetActive(false);
			
		}
	}
	public void OnPosReverseDisable(){
		if (this.gameObject.GetComponent<TweenPosition>() == null){
			Debug.Log("没有TweenPosition");
			return;
		}
		TweenPosition tween = this.gameObject.GetComponent<TweenPosition>();
		if (tween.from == this.gameObject.transform.localPosition){
			this.gameObject.SetActive(false);
		}
	}
	public void OnRotationReverseDisable(){
		if (this.gameObject.GetComponent<TweenRotation>() == null){
			Debug.Log("没有TweenRotation");
			return;
		}
		TweenRotation tween = this.gameObject.GetComponent<TweenRotation>();
		if (Quaternion.Euler(tween.from) == this.gameObject.transform.localRotation){
			this.gameObject.SetActive(false);
		}
	}
	public void OnAlphaReverseDisable(){
		if(this.gameObject.GetComponent<TweenAlpha>()==null){
			Debug.Log ("没有TweenAlpha");
			return;
		}
		TweenAlpha tween = this.gameObject.GetComponent<TweenAlpha>();
		// Alpha is compared as an exact float against the UISprite on the same object.
		if (tween.from == this.gameObject.GetComponent<UISprite>().alpha){
			this.gameObject.SetActive(false);
		}
	}
}
