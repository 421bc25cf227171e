/*
 * Builds the achievement board. It shows the player's star count against the total and fills a
 * grid with one item per achievement, using a coroutine that spreads the work over frames. The
 * data comes from GameAchievement, which is initialised here if its list is still null. The board
 * is a lazily created singleton under the scene's UIRoot. Close destroys it and clears the static
 * reference, so the next Instance access builds a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAchievementUI : MonoBehaviour {
	[SerializeField]
	private UILabel _starProgressLabel;

	private Dictionary<int, GameAchievement.AchivementItem> _allAchItems;
	private Dictionary<int, GameAchievement.AchieveStatusItem> _userAchieveList;

	[SerializeField]
	private GameObject _dlgGO;

	public static GameAchievementUI _instance;
	private static GameObject _achItemPrefab;
	private static GameObject _achieveBoardPrefab;
	public Transform _gridViewRootTrans;
	private Dictionary<string, int> dict = new Dictionary<string, int>();

	/// <summary>
	/// Loads both prefabs once and keeps them in static fields; if no UIRoot exists, the getter
	/// creates nothing and returns null.
	/// </summary>
	public static GameAchievementUI Instance {
		get {
			if (_instance != null) {
				return _instance;
			}
			if (_achItemPrefab == null) {
				_achItemPrefab = Resources.Load<GameObject> ("Prefabs/achieveItem");
			}
			if (_achieveBoardPrefab == null) {
				_achieveBoardPrefab = Resources.Load<GameObject> ("Prefabs/AchieveUI");
			}
			var parent = FindObjectOfType<UIRoot>();
			if (parent != null)
			{
				var newChild = NGUITools.AddChild(parent.gameObject, _achieveBoardPrefab);
				newChild.name = "AchieveUI";
				_instance = newChild.GetComponent<GameAchievementUI>();
				if (_instance == null)
				{
					_instance = newChild.AddComponent<GameAchievementUI>();
				}
			}
			return _instance;
		}
	}

	void Start () {
	}
	
	void Update () {
	}

	public bool IsShowing() {
		return gameObject.activeSelf;
	}

	public void Show() {
		StartCoroutine (InitAchItem ());
	}

	/// <summary>
	/// Items are created in three passes: tap-to-complete entries first, all in one frame, then the
	/// remaining user status entries, then achievements the player has no status for; the last two
	/// passes yield a frame after each entry examined.
	/// </summary>
	private IEnumerator InitAchItem() {
		_allAchItems = GameAchievement.Instance.AllAchItems;
		if (_allAchItems == null) {
			GameAchievement.Instance.Init ();
			_allAchItems = GameAchievement.Instance.AllAchItems;
		}
		_userAchieveList = GameAchievement.Instance.UserAchieveList;
		int playerAchStar = GameAchievement.Instance.GetPlayerAchCompleteStarCount ();
		// Each achievement counts for three stars, so 10 achievements give a total of 30.
		int allAchStar = _allAchItems.Count * 3;
		SetAchProgress (playerAchStar, allAchStar);

		// Working copy of all achievements; entries are removed as they are created, so the final
		// pass only covers ones without a status item.
		Dictionary<int, GameAchievement.AchivementItem> achItemDict = new Dictionary<int, GameAchievement.AchivementItem>();
		foreach (var item in _allAchItems) {
			achItemDict.Add (item.Key, item.Value);
		}

		Dictionary<int, GameAchievement.AchieveStatusItem> achIDDict = new Dictionary<int, GameAchievement.AchieveStatusItem>();
		foreach (var item in _userAchieveList) {
			// filter out params error stats
			if (item.Value.achieveID == 22 && _allAchItems.Count == 26) {
				Debug.Log ("Filter out params error item.");
				continue;
			}
			achIDDict.Add (item.Key, item.Value);
		}

		List<int> tapCompleteList = new List<int> ();
		foreach (var item in achIDDict) {
			var achItem = item.Value;
			// Tap-to-complete items need an in-range ID and at least one star.
			if (item.Value.achieveID < _allAchItems.Count && item.Value.status == GameAchievement.AchieveStatusItem.STATUS_TAP_TO_COMPLETE && item.Value.star > 0) {
				tapCompleteList.Add (item.Value.achieveID);
				achItemDict.Remove (item.Value.achieveID);
			}
		}

		for (int i = 0; i < tapCompleteList.Count; ++i) {
			achIDDict.Remove (tapCompleteList [i]);
			CreateAchItem (tapCompleteList [i]);
		}

		foreach (var item in achIDDict) {
			if (item.Value.achieveID < _allAchItems.Count) {
				achItemDict.Remove (item.Value.achieveID);
				CreateAchItem (item.Value.achieveID);
			}
			yield return null;
		}

		foreach (var item in achItemDict) {
			if (item.Key <= _allAchItems.Count) {
				CreateAchItem (item.Key);
			}
			yield return null;
		}
	}

	private void CreateAchItem(int achID) {
		var newChild = NGUITools.AddChild (_gridViewRootTrans.gameObject, _achItemPrefab);
		if (newChild != null) {
			newChild.name = achID.ToString ();
			AchivementItemLogic itemLogic = newChild.GetComponent<AchivementItemLogic> ();
			if (itemLogic != null) {
				itemLogic._achIndex = achID;
				itemLogic.Show ();
			}
		}
	}

	/// <summary>
	/// Writes the progress as "earned/total", e.g. "12/30".
	/// </summary>
	public void SetAchProgress(int playerStar, int allStar) {
		_starProgressLabel.text = playerStar.ToString () + "/" + allStar.ToString ();
	}

	/// <summary>
	/// Hides the dialog object first, then drops the singleton and destroys this object;
	/// UnloadUnusedAssets then frees assets no longer referenced.
	/// </summary>
	public void Close(){
		_dlgGO.SetActive (false);
		gameObject.SetActive (false);
		_instance = null;
		GameObject.Destroy (gameObject);
		Resources.UnloadUnusedAssets ();
	}
}
