/*
 * Plays a star effect when the GAME_MSG_PLAY_EXP_EFFECT message arrives with an experience amount
 * and a callback. The amount maps to 1–10 stars, which are launched at staggered times. Each star
 * flies along a four-point iTween path from a random point near _starBegin to _starEnd. When the
 * first star arrives, it invokes the stored callback and plays a shine effect at
 * _coinStarPosTrans. Each message overwrites _callback, so overlapping effects all call the latest
 * one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UserExpEffects : MonoBehaviour
{
	[SerializeField] private Transform _starBegin;		
	[SerializeField] private Transform _starEnd;
	[SerializeField] private GameObject pfxShinePrefab;

	[SerializeField] private GameObject pfxUpStarPlanPrefab;

	[SerializeField] private float endCurve = 0.05f;

	[SerializeField] private float flyTime = 2f;

	[SerializeField] private float interval = 0.06f;

	[SerializeField] private float startCurve = 0.1f;

	[SerializeField] private GameObject _myCoinImage;
	[SerializeField] private Transform _coinStarPosTrans;

	[SerializeField] private GameObject _fxCamera;
	
	[SerializeField] private float _startX = 0.5f;
	[SerializeField] private float _endX = 0.8f;
	
	[SerializeField] private float _starBeginRange = 0.5f;
	
	private int _winCoins;
	
	/// <summary>
	/// Each row holds a threshold and its star count; thresholds must ascend because getStarCount
	/// stops at the first one not reached.
	/// </summary>
	private int[,] _expStarArray = new int[10,2] { {1,1}, {5,2}, {20,3}, {100,4}, {500,5}, {2000,6}, {10000,7}, {50000,8}, {200000,9}, {1000000,10}};
	
	private Action _callback;
	
	private Transform _myInfoGO;
	
	private void Awake()
	{
		Messenger.AddListener<int, System.Action>("GAME_MSG_PLAY_EXP_EFFECT", OnPlayExpEffect);
	}
	
	private int getStarCount(int betUnit)
	{
		int starCount = 1;
		// The last threshold reached wins: 150 passes 1, 5, 20 and 100 and stops at 500, giving 4
		// stars, while 0 or a negative amount keeps the default 1.
		for(int i=0; i <= _expStarArray.GetUpperBound(0); i++)
		{
			if (betUnit >= _expStarArray[i, 0])
			{
				starCount = _expStarArray[i, 1];
			}
			else
			{
				break;
			}
		}

		return starCount;
	}
	
	private void OnPlayExpEffect(int incExp, Action action)
	{
		if( _myInfoGO == null )
		{
			UIRoot uiRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
			if( uiRoot != null )
			{
				// Found once, this replaces the serialized end point, shine position and coin
				// image; if no UIRoot exists, the serialized values stay.
				_myInfoGO = uiRoot.transform.FindChild ("mainCamera/Bottom/MyInfo");
				_starEnd = _myInfoGO;
				_coinStarPosTrans = _myInfoGO;
				_myCoinImage = _myInfoGO.FindChild("MyPicBG").gameObject;
			}
		}
					
		_callback = action;		
		StartCoroutine(FlyStars(getStarCount(incExp)));
	}

	private IEnumerator FlyStars(long count)
	{
	    for (var i = 1; i <= count; i++)
	    {
	        StartCoroutine(FlyOneStar(i));
			int nInterval = UnityEngine.Random.Range(1, 5);
	        // The int Range gives 1–4, so with interval 0.06 the gaps are 0.06 to 0.24 seconds.
	        yield return GameClock.WaitForSeconds(this, interval * nInterval);
		}
	}

	private IEnumerator FlyOneStar(int which)
    {
     	var star = Instantiate(pfxUpStarPlanPrefab) as GameObject;
		star.GetComponent<Renderer>().sortingOrder = 30;
		
		Transform bodyTrans = star.transform.Find("body");
		if (bodyTrans != null)
		{
			Renderer renderBody = bodyTrans.gameObject.GetComponent<Renderer>();
			if ( renderBody != null ) 
				renderBody.sortingOrder = 31;
		}

		star.transform.parent = _starBegin;
		// Shrinks the star to 15% on x and y while keeping z.
		Vector3 backScale = new Vector3(star.transform.localScale.x*0.15f, star.transform.localScale.y*0.15f, star.transform.localScale.z);
		star.transform.localScale = backScale;
	    star.transform.localPosition = Vector3.zero;

		var path = new Vector3[4];
		Vector3 startGeginX;
		startGeginX.x = UnityEngine.Random.Range(_starBegin.transform.position.x- _starBeginRange, _starBegin.transform.position.x + _starBeginRange);
		startGeginX.y = UnityEngine.Random.Range(_starBegin.transform.position.y- _starBeginRange, _starBegin.transform.position.y + _starBeginRange);
		startGeginX.z = UnityEngine.Random.Range(_starBegin.transform.position.z- _starBeginRange, _starBegin.transform.position.z + _starBeginRange);
		path[0] = startGeginX;	
		path[3] = _starEnd.transform.position;
		var dist = Vector3.Distance(path[0], path[3]);
		// The control points sit at 50% and 80% of the way, raised by the distance times the curve
		// factors; a distance of 10 lifts them by 1 and 0.5.
		path[1] = Vector3.Lerp(path[0], path[3], _startX) + Vector3.up * dist * startCurve;
		path[2] = Vector3.Lerp(path[0], path[3], _endX)  + Vector3.up * dist * endCurve;
		
		iTween.MoveTo(star, iTween.Hash("path", path, "time", flyTime, "easetype", iTween.EaseType.linear));
				
		// Waiting slightly less than flyTime fires the callback and shine just before arrival, and
		// only the first star does this, so each effect fires them once.
		yield return GameClock.WaitForSeconds(this,flyTime - 0.1f);

        if (which == 1)
        { 
            _callback();
		    StartCoroutine(Utilities.PlayEffectCoroutine(_fxCamera,pfxShinePrefab, false, 15, new Vector3(_coinStarPosTrans.position.x, _coinStarPosTrans.position.y, _coinStarPosTrans.position.z), false));
		}
		Destroy(star);
    }
	
}
