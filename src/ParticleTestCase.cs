/*
 * An IMGUI test harness for visual effects. `OnGUI` buttons spawn particle prefab A or B under
 * their cameras through `EffectManager`, show a timed text tip, and fly a star effect along a
 * computed path with a shine at the end. Other buttons create a label whose number rolls up
 * through a tween, and reset VIP points locally and on the server. Positions, scales and prefabs
 * come from the inspector fields.
 */
using System;
using Holoville.HOTween;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleTestCase : MonoBehaviour
{
  public GameObject particlePrefeb;
	public GameObject cameraGO;
	public GameObject particlePrefebB;
	public GameObject cameraGOB;
	public Vector3 Ascale = new Vector3(1f, 1f, 1f);
	public Vector3 Aposition = new Vector3(0f, 0f, 0f);
	public Vector3 Bscale = new Vector3(1f, 1f, 1f);
	[SerializeField]
	private float endCurve = 0.05f;
	[SerializeField]
	private float flyTime = 2f;
	[SerializeField]
	private float interval = 0.06f;
	[SerializeField]
	private float startCurve = 0.1f;
	[SerializeField]
	private float _startX = 0.5f;
	[SerializeField]
	private float _endX = 0.8f;
	[SerializeField]
	private Transform _starBegin;
	[SerializeField]
	private Transform _starEnd;
	[SerializeField]
	private float _starBeginRange = 0.5f;

	[SerializeField]
	private GameObject pfxShinePrefab;

	[SerializeField]
	private GameObject pfxUpStarPlanPrefab;
	[SerializeField]
	private GameObject _fxCamera;


	public GameObject UiLabelGo;
	public Vector3 UILabelScale = new Vector3(1f,1f,1f);
	public Vector3 UILabelPosition = new Vector3(0f,0f,0f);

private void UilabelCreate()
{

	// The copy is parented to `cameraGO` before its local position and scale are set, so those
	// values are relative to that camera object.
	GameObject LGo = GameObject.Instantiate(this.UiLabelGo) as GameObject;
			UILabel OUilabel = LGo.GetComponent<UILabel>();
			LGo.transform.parent = this.cameraGO.transform;
			LGo.transform.localPosition = this.UILabelPosition;
			LGo.transform.localScale =this.UILabelScale;
			LGo.SetActive(true);
			// The label counts from 100 to 88888888 and is formatted with thousands separators, so
			// the final value reads "88,888,888".
			HOTweenExt.TweenLabelNumber(OUilabel, 100, 88888888, 4, EaseType.EaseOutQuad, "#,##0");
}

	private void CreateParticle()
	{
		EffectManager.CreateParticle( particlePrefeb,  cameraGO, Aposition,  Ascale, false);
	}
	
	private void CreateParticleB()
	{
		EffectManager.CreateParticle( particlePrefebB,  cameraGOB, Aposition,  Bscale, false);
	}
	
	private IEnumerator FlyFlowEffects()
	{
		// The path runs between the world positions of `_starBegin` and `_starEnd`, and the shape
		// arguments are literals here.
		Vector3[] path = 
			EffectManager.GetPathVectors(_starBegin.transform.position, _starEnd.transform.position,
			                             4, 0.5f, 0.8f, 0.1f, 0.05f);
		
		// The inner coroutine runs on this component independently of this one, which ends after
		// yielding a single frame.
		StartCoroutine(EffectManager.FlyFlowEffects(this.pfxUpStarPlanPrefab,
		                                            this._fxCamera,
		                                            this._starBegin.transform.position,
		                                            Vector3.one, 
		                                            path,
		                                            this.flyTime,
		                                            delegate { 
			// The shine is kept inactive until it is parented and placed at the end point, so it
			// becomes active at the right position.
			GameObject shine = UnityEngine.Object.Instantiate(this.pfxShinePrefab) as GameObject; 
			shine.SetActive(false);
			shine.transform.parent = _fxCamera.transform;
			shine.transform.position = _starEnd.transform.position; 
			shine.SetActive(true); 
		}));
		yield return null;
	}
	
	private void CreateGameTips ()
	{
		string UiItemText = "Thanks, your friends will get free spins sent by you";
		
		// Shows the fixed thank-you text at the origin; 3f and "LabelGO" are passed through to
		// `UiUtils.CreateTextLabel` as given.
		UiUtils.CreateTextLabel(new Vector3(0f, 0f, 0f), UiItemText, 3f,"LabelGO");
		
	}

  private void OnGUI ()
	{
		if (GUI.Button(new Rect(30, 100, 100, 30), "创建粒子A")) {
			CreateParticle();
		}

		if (GUI.Button(new Rect(30, 130, 100, 30), "创建粒子B")) {
			CreateParticleB();
		}

		if (GUI.Button (new Rect (30, 160, 100, 30), "创建游戏提示")) {
			CreateGameTips();
		}
			
		if (GUI.Button (new Rect (30, 190, 100, 30), "飞你妹")) {
			StartCoroutine (FlyFlowEffects());
		}
		//创建转字脚本
		if (GUI.Button(new Rect(30, 220, 100, 30), "转字")) {
			UilabelCreate();
		}

		if (GUI.Button(new Rect(30, 260, 100, 30), "Clear VIP PTS")) {
			// Resets the local VIP points and uploads 0 to the server; the upload callback ignores
			// its result.
			VipLogic.Instance.VipPoint = 0;
			WebServiceClient.Instance().UploadUserVipPts(0, isOk => { });
		}
	}
}
