/*
 * Displays one achievement row and lets the player claim its reward. Show reads the achievement's
 * definition and the player's status from the GameAchievement singleton and splits its comma lists
 * into per-tier arrays. It then lights one star per reached tier and picks one of three layouts:
 * reward waiting to be claimed, claimed with progress shown toward the next tier, or all three
 * tiers claimed. The claim handler relies on the arrays and status that Show filled in. It reports
 * the claim and credits the reached tier's coins and free spins.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchivementItemLogic : MonoBehaviour
{
	#region uiprefebs
	[SerializeField]
	private GameObject[] _starGOs;
	[SerializeField]
	private GameObject	_getRewardBtn;
	[SerializeField]
	private GameObject _achProgress;
	[SerializeField]
	private GameObject _rewardsGO;
	[SerializeField]
	private UILabel _nameLabel;
	[SerializeField]
	private UILabel _descLabel;
	[SerializeField]
	private UILabel _coinLabel;
	[SerializeField]
	private UILabel _freeLabel;
	[SerializeField]
	private UILabel _achComplteLabel;
	[SerializeField]
	private UILabel _achProgressLabel;
	public UISlider progressbar;

	#endregion
	
	/// <summary>
	/// Key into both singleton dictionaries; it must be set before Show is called.
	/// </summary>
	public int _achIndex;
	public int _condIndex;
	public int _wildcardIndex;
	private long _numer;//当前进度
	private string[] _conds;
	private string[] _coins;
	private string[] _freeSpins;
	
	private string _strCond;

	private GameAchievement.AchivementItem _achItem;
	private GameAchievement.AchieveStatusItem _achStatusItem;
	private Dictionary<int,GameAchievement.AchivementItem> _allAchItems = null;
	private Dictionary<int,GameAchievement.AchieveStatusItem> _userAchieveList = null;

	#region BTN CROSS

	/// <summary>
	/// Gets the reward button on click.
	/// </summary>
	/// <param name="go">Go.</param>
	private void GetRewardBtnOnClick(GameObject go)
	{
		try 
		{
			// Hides the clicked reward button so the same tier cannot be claimed twice from this
			// row.
			go.SetActive (false);
			// A star count of 3 means the last tier was just claimed, so the completed layout
			// replaces the progress bar and reward labels.
			if(_condIndex == 3)
			{
				_achComplteLabel.gameObject.SetActive(true);
				_rewardsGO.SetActive(false);
				_achProgress.SetActive(false);
				_strCond = int.Parse(_conds[2]).ToString("#,##0");
				_descLabel.text = _achItem.desc.Replace("#",_strCond);

			}else{
				// Here _condIndex is the tier just reached, so used as an index it points at the
				// next tier's threshold; with conds "10,50,100" and one star the label becomes
				// "n/50".
				_strCond = int.Parse(_conds[_condIndex]).ToString("#,##0");
				_achProgressLabel.text = _numer.ToString() + "/" + _strCond;
				progressbar.value = (float)_numer/(float)int.Parse(_conds[_condIndex]);
				_descLabel.text = _achItem.desc.Replace("#",_strCond);
				_coinLabel.text = _coins[_condIndex];
				_freeLabel.text = _freeSpins[_condIndex];
				_achProgress.SetActive(true);
			}
			// Status 1 marks the tier as claimed; the next Show then takes a claimed branch
			// instead of showing the button again.
			_achStatusItem.status = 1;
			GameAchievement.Instance.updateAchieveItemStatus(_achStatusItem.achieveID, 1,_achStatusItem.star, (int)_achStatusItem.numer);

			// Rewards are read at the reached tier's own index, one below the star count: one star
			// pays _coins[0].
			int currentChip = int.Parse(_coins[_condIndex - 1]);
			DataStoreAgent.Instance().modifyUserChip(currentChip, true);
			LobbyManager.Instance().TweenMyChip();
			Messenger.Broadcast("UpdateAchStarCount");

			int currentFreeSpinCount = int.Parse(_freeSpins[_condIndex - 1]);
			// Free spins are added to whatever count is already stored locally rather than
			// replacing it.
			int? fsvalue = LocalStorageHelper.GetMiscIntConf("present_user_free_cnt");
			if(fsvalue != null)
				currentFreeSpinCount += (int)fsvalue;
			LocalStorageHelper.UpdateMiscIntConf("present_user_free_cnt",currentFreeSpinCount);

		}catch(UnityException e)
		{
			Debug.Log(e.Message);
		}


	}
	#endregion

	public void Show()
	{
		// Dictionary references are fetched once per row and reused on later Show calls.
		if(_allAchItems == null)
		{
			_allAchItems = GameAchievement.Instance.AllAchItems;
			_userAchieveList = GameAchievement.Instance.UserAchieveList;
		}

		if(_allAchItems.TryGetValue(_achIndex,out _achItem))//设置成就描述信息
		{
			_nameLabel.text = _achItem.name;
			_descLabel.text = _achItem.desc;
			// Each comma list holds one entry per tier, and the same index means the same tier in
			// all three arrays.
			_conds = _achItem.conds.Split(new char[]{','});
			_coins = _achItem.coins.Split(new char[]{','});
			_freeSpins = _achItem.free.Split(new char[]{','});
		}
		if(_userAchieveList.TryGetValue(_achIndex,out _achStatusItem))
		{
			_condIndex = _achStatusItem.star;
			_numer = _achStatusItem.numer;
			if(_condIndex > 0)
			{
				for(int i = 0; i < _condIndex; i++)
				{
					_starGOs[i].SetActive(true);
				}

				// Claimed but not finished: shows progress toward the next tier, whose threshold
				// sits at index equal to the star count.
				if(_achStatusItem.status == 1 && _condIndex != 3)
				{
					_getRewardBtn.SetActive(false);
					_achProgress.SetActive(true);
					DisplayLabel(_condIndex);
				}else if(_achStatusItem.status == 1 && _condIndex == 3)
				{
					_achComplteLabel.gameObject.SetActive(true);
					_rewardsGO.SetActive(false);
					_achProgress.SetActive(false);
					_strCond = int.Parse(_conds[2]).ToString("#,##0");
					_descLabel.text = _achItem.desc.Replace("#",_strCond);
				}else if(_achStatusItem.status == 0){
					UIEventListener.Get(_getRewardBtn).onClick = GetRewardBtnOnClick;
					_getRewardBtn.SetActive(true);
					_achProgress.SetActive(false);
					DisplayLabel(_condIndex - 1);
				}

			}else
			{
				// With no stars yet, or no status record at all, progress is shown against the
				// first tier.
				DisplayLabel(0);
			}
		}
		else{
			DisplayLabel(0);
		}
	}

	private void DisplayLabel(int index)
	{
		// The threshold is formatted with thousands separators, so 1000 becomes "1,000". The bar
		// is the plain ratio, so numer 25 against 50 gives 0.5. "#" in the description is replaced
		// by the formatted threshold.
		_strCond = int.Parse(_conds[index]).ToString("#,##0");
		_achProgressLabel.text = _numer.ToString() + "/" + _strCond;
		progressbar.value = (float)_numer/(float)int.Parse(_conds[index]);
		_descLabel.text = _achItem.desc.Replace("#",_strCond);
		_coinLabel.text = _coins[index];
		_freeLabel.text = _freeSpins[index];
	}
}
