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
		}
		return _inst;
	}

	public void Show(DALROVAN.Protocol.slot.PlayerInfo playerInfo)
	{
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
		ChatProtoHandler.FriendInviteReq(_userId.text, HitMillionsCasinoSDK._myNickName);
	}
}
