/*
 * Plays an energy effect each time REFRESH_MYENERGY_ANIMATION is broadcast. A star flies along a
 * curved four-point iTween path from the begin marker to the end marker, under the effects camera.
 * When it arrives, a shine effect is spawned at the end marker and the caller's callback runs.
 * Each marker position is offset by the camera's world position.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 摄像机上播放特效: pfxStarPlanPrefab + pfxShinePrefab
/// </summary>

public class  FlyParticle: MonoBehaviour
{
	[SerializeField]
	float endCurve = 0.05f;
	[SerializeField]
	float flyTime = 2.0f;
	[SerializeField]
	float interval = 0.06f;
	[SerializeField]
	float startCurve = 0.1f;
	[SerializeField]
	float _startX = 0.5f;
	[SerializeField]
	float _endX = 0.8f;
	[SerializeField] Transform _starBegin;
	[SerializeField] Transform _starEnd;
	[SerializeField] GameObject pfxShinePrefab;
	[SerializeField] GameObject pfxUpStarPlanPrefab;
	[SerializeField] GameObject _fxCamera;

	public GameObject particlePrefeb;
	public GameObject cameraGO;
	public GameObject particlePrefebB;
	public GameObject cameraGOB;
	public Vector3 Ascale = new Vector3(1f, 1f, 1f);
	public Vector3 Aposition = new Vector3(0f, 0f, 0f);
	public Vector3 Bscale = new Vector3(1f, 1f, 1f);

	void Awake()
	{
		Messenger.AddListener<System.Action>("REFRESH_MYENERGY_ANIMATION", AddEnergy);
	}

	public void AddEnergy(System.Action callback)
	{
		StartCoroutine(FlyEnergyOne(callback));
	}

	private IEnumerator FlyEnergyOne(System.Action _callback)
	{
		// The star stays inactive while it is parented and placed, and is shown only once its path
		// is ready.
		GameObject star = GameObject.Instantiate(pfxUpStarPlanPrefab) as GameObject;
		star.SetActive(false);
		star.transform.parent = _fxCamera.transform;
		star.transform.position = _starBegin.transform.position + _fxCamera.transform.position;
		Vector3[] path = new Vector3[4];
	    path[0] = _starBegin.transform.position + _fxCamera.transform.position;
		path[3] = _starEnd.transform.position + _fxCamera.transform.position;
		float dist = Vector3.Distance(path[0], path[3]);
		// The control points are lifted in proportion to the distance. With begin (0,0,0), end
		// (10,0,0) and the defaults, path[1] = (5,1,0) and path[2] = (8,0.5,0).
		path[1] = Vector3.Lerp(path[0], path[3], _startX) + Vector3.up * dist * startCurve;
		path[2] = Vector3.Lerp(path[0], path[3], _endX) + Vector3.up * dist * endCurve;
		star.SetActive(true);
		
		iTween.MoveTo(star, iTween.Hash("path", path, "time", flyTime, "easetype", iTween.EaseType.linear));
		
		// This waits the same flyTime the tween uses, so the shine appears as the star arrives.
		yield return new WaitForSeconds(flyTime);
		
		GameObject EndEffect = GameObject.Instantiate(pfxShinePrefab) as GameObject;
		EndEffect.SetActive(false);
		EndEffect.transform.parent = _fxCamera.transform;
		EndEffect.transform.position = _starEnd.transform.position + _fxCamera.transform.position;
		EndEffect.SetActive(true);
		// The callback is optional and runs only after the shine is spawned.
		if (_callback != null)
			_callback();
	}
}
