/*
 * Plays a bonus animation that adds one red rose to a row of five slots. Start reads the saved
 * rose count from the persisted data, shows it as "n/5" and turns on that many Box children. When
 * a result arrives, OnMiniGameResult finds the first matching symbol on the reels. It clones that
 * symbol onto the effect camera and starts BonusHotweenAnim. That coroutine flies the clone to the
 * star picked by the payout, lights the star, updates the label and exits the mini game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{

public class DiamondRedRoseFly : MiniGame
{
	[SerializeField]
	GameObject _pfxStar;
	[SerializeField]
	GameObject _endPFX;
	[SerializeField]
	UILabel _redRoseLabel;

	List<GameObject> _listStars = new List<GameObject>();
	private GameObject _bonusGameObject;
	
	public Vector3 _redRoseScale = new Vector3(50,50,1);
	public Vector3 _endScale = new Vector3(30,30,1);
	private float pfxDuring = 2.0f;

	Vector3 _startPos;
	private List<Vector3> _listOriginPosition = new List<Vector3>();
	private List<Vector3> _listOriginScale = new List<Vector3>();
	private Transform _fxCameraTran;
	private Transform _renderCameraTran;
	private Transform _mainCameraTran;
	private Transform _projectRectTran;
	private int _nStart;
	
	protected override void Awake()
	{
		base.Awake();
		_resuldId = MiniGameResultId.Diamond_BonusRedRose;
		
		GameManager gameManager = GameManager.Instance;
		
		UIRoot root = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		_fxCameraTran = root.transform.FindChild("effectCamera");
		_renderCameraTran = root.transform.FindChild("renderCamera");
		_mainCameraTran = root.transform.FindChild("mainCamera");
		_projectRectTran = _mainCameraTran.transform.FindChild("GameMain/projectRect");
	}

	void Start () {

		// The rose count is read under the "s8_rc" key only when the saved acknowledgement exists;
		// otherwise it stays at its default of zero.
		if(SlotProtoHandler._getDataAck!=null)
		_nStart = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData,"s8_rc");
		// A negative count is treated as zero, so no Box is lit and the label reads "0/5".
		if(_nStart < 0) _nStart = 0;

		_redRoseLabel.text = _nStart.ToString() + "/" + 5;
		 _listOriginPosition.Clear();
		 _listOriginScale.Clear();
		// This walks Box1, Box2 and so on until a name is missing, which ends the loop before any
		// activation. With a count of 2, Box1 and Box2 are shown and the rest are hidden.
		for (int i = 1; true; ++i)
		{
			Transform tran = _gameRoot.transform.FindChild("Box" + i);
			if (null != tran)
			{
				_listStars.Add(tran.gameObject);
				//It is strange, after the replay, there datas are batch changed with same Position and scale. to record origin position for reuse by self
				Vector3 pos = new Vector3(tran.localPosition.x, tran.localPosition.y, tran.localPosition.z);
				_listOriginPosition.Add(pos);
				Vector3 scale = new Vector3(tran.localScale.x, tran.localScale.y, tran.localScale.z);
				_listOriginScale.Add(scale);
			}
			else
			{
				break;
			}
			if(i <= _nStart)
				tran.gameObject.SetActive(true);
			else
				tran.gameObject.SetActive(false);
		}
	}

	protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
	{
		if(false == base.OnMiniGameResult(result, next))
			return false;

		ReelItem reelItem = null;
		// The five reels have visible heights of 3, 4, 5, 4 and 3, and visible items start at
		// index 2. The outer condition stops at the first match, and the inner break leaves that
		// reel.
		short[] colCount = new short[]{3,4,5,4,3};
		for (int i = 0; i < 5 && reelItem == null; i++)
		{
			for(int j = 0; j < colCount[i]; ++j)
			{
				ReelItem child = SlotBase.Inst._reelArray[i].items[2+j];
				int tileType = child.GetTileType();
				if(tileType+1 == 18)
				{
					reelItem = child;
					// This converts the reel item's position into the effect camera's space by
					// shifting it by the render camera, the effect camera and the project rect
					// offsets.
					Vector3 tfWorldPos1 = _fxCameraTran.position - _renderCameraTran.position + child.transform.position + _projectRectTran.position;

					_bonusGameObject = Instantiate(SlotBase.Inst.ReelItemPrefab) as GameObject;
					if(_bonusGameObject != null)
					{
						_bonusGameObject.SetActive(false);
						_bonusGameObject.transform.parent = _fxCameraTran.transform;
						_bonusGameObject.transform.position = tfWorldPos1;
						_bonusGameObject.transform.localScale = new Vector3(160,160,1);
						_bonusGameObject.GetComponent<ReelItem>().SetTileType(tileType);
						_bonusGameObject.GetComponent<ReelItem>().SetVisible();
					}

					break;
				}
			}
		}
		// If no matching symbol is visible, the mini game exits at once and reports that it did
		// not handle the result.
		if(reelItem == null)
		{
			ExitMiniGame();
			return false;
		}
		
		StartCoroutine(BonusHotweenAnim());
		
		return true;
	}
	
	private IEnumerator BonusHotweenAnim()
	{
		_bonusGameObject.SetActive(true);
		// TotalPayout is used as the new 1-based rose count: a payout of 3 targets Box3, and the
		// label later shows "3/5".
		Transform dest = _listStars[_result.TotalPayout - 1].transform;
		Vector3 moveTo = dest.transform.position + _fxCameraTran.position;

		Vector3[] path = new Vector3[3];
		path[0] = _bonusGameObject.transform.position;
		path[2] = moveTo;
		float dist = Vector3.Distance(path[0], path[2]);
		// The control point sits 80% of the way to the target and is raised by 5% of the distance,
		// which gives a slight arc. For a distance of 100 it is lifted by 5 units.
		path[1] = Vector3.Lerp(path[0], path[2], 0.8f) + Vector3.up * dist * 0.05f;
		iTween.MoveTo(_bonusGameObject, iTween.Hash("position", _bonusGameObject.transform.position, "path", path, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine));
		
		// The two scale tweens together take 1 s to match the move: from 160 down to 80 over 0.45
		// s, then to 50 over the remaining 0.55 s.
		iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(80,80,1), "time", 0.45f, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(_bonusGameObject, iTween.Hash("scale", new Vector3(50,50,1), "time", 0.55f,"delay",0.45f, "easetype", iTween.EaseType.easeOutCubic));

		// This waits for the flight to finish before the end effect plays and the clone is
		// destroyed.
		yield return new WaitForSeconds(1.0f);

		EffectManager.CreateParticle(_endPFX, _fxCameraTran.gameObject, moveTo, _endScale, false);

		dest.gameObject.SetActive(true);
		Destroy(_bonusGameObject);
		_bonusGameObject = null;

		_redRoseLabel.text = _result.TotalPayout + "/" + 5;

		ExitMiniGame();
	}
}
}
