/*
 * Shows another player's id, name, chips and level in the same window prefab as the local profile,
 * and lets the user send that player a friend invite. Instance creates the window once under the
 * scene's UIRoot and reuses it until OnClose destroys it.
 */
using DALROVAN.Protocol.slot;
using UnityEngine;
using DALROVAN.Data;
public class PlayerDetailInfo : MonoBehaviour {
	
	[SerializeField] UILabel _userId;
	[SerializeField] UILabel _nameLabel;
	[SerializeField] UILabel _cashLabel;
	[SerializeField] UILabel _levelLabel;
	
	private static PlayerDetailInfo _inst;
	
	public static PlayerDetailInfo Instance(){
		if (null == _inst){
			GameObject window = Resources.Load<GameObject>( "Prefabs/MyDetailInfo" );
			UIRoot root = FindObjectOfType<UIRoot>();
			GameObject go = NGUITools.AddChild(root.gameObject, window);
			_inst = go.GetComponent<PlayerDetailInfo>();
			if (_inst == null)
				_inst = go.AddComponent<PlayerDetailInfo>();
			// The view is the one my own info uses: its own-info part stays off for another player.
			MyDetailInfoCtrl mine = go.GetComponent<MyDetailInfoCtrl>();
			if (mine != null)
				mine.enabled = false;
		}
		return _inst;
	}

	public void Show(DALROVAN.Protocol.slot.PlayerInfo playerInfo)
	{
		_userId.text = playerInfo.userId;
		_nameLabel.text = playerInfo.nickname;
		_cashLabel.text = playerInfo.chips.ToString("#,##0");
		System.Collections.Generic.List<long> level = DataManager.Instance.GetLevelData(playerInfo.exp);
		// The first level entry is shown; without level data the label keeps its previous text.
		if (level != null)
			_levelLabel.text = level[0].ToString();
		// Outside the Lobby scene the window is scaled three times.
		if (Application.loadedLevelName != "Lobby")
			gameObject.transform.localScale = new Vector3(3, 3, 1);

		gameObject.SetActive(true);
	}
	
	public void OnClose()
	{
		Debug.Log("PlayerDetailInfo: OnClose" + _userId.text + " myNickName: " + HitMillionsCasinoSDK._myNickName);
		Destroy(gameObject);
		_inst = null;
	}

	public void OnAddFriendsClick() 
	{
		Debug.Log("PlayerDetailInfo: userId: " + _userId.text + " myNickName: " + HitMillionsCasinoSDK._myNickName);
		// The invite goes to whatever id Show last put into the label.
		ChatProtoHandler.FriendInviteReq(_userId.text, HitMillionsCasinoSDK._myNickName);
	}
}
