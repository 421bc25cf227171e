/*
 * Displays one seat in the room: name, coin total and avatar, switched between occupied and empty
 * looks. _oldCoins holds the last total, so tweened updates can add a delta to it. Clicking the
 * avatar looks up the player by the shown name and opens PlayerDetailInfo.
 */
using UnityEngine;
using Holoville.HOTween;

public class SetOtherPlayerInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel _nameLable;
	[SerializeField]
	private UILabel _coinLable;
	[SerializeField]
	private GameObject _defaultAvatar;
	[SerializeField]
	private GameObject _congratulationGO;
	[SerializeField]
	private GameObject _avatarRootGO;
	[SerializeField]
	private GameObject _bgGO;
	[SerializeField]
	private UITexture _playerAvatar;

	private int _index;
	
	private int avatarType;


	private long _oldCoins;
	void Start ()
	{
		UIEventListener.Get(_avatarRootGO).onClick = OnPlayerInfoClick;
	}
	
	public void SetPlayerName( string name )
	{
		if( name != null )
			_nameLable.text = name;
	}
	
	public void InitPlayerInfo(){
		_nameLable.gameObject.SetActive(true);
		_coinLable.gameObject.SetActive(true);
		
		_playerAvatar.gameObject.SetActive(true);
		
		_nameLable.transform.parent.gameObject.SetActive(true);
		_coinLable.transform.parent.gameObject.SetActive(true);
	}
	
	public void DisablePlayerInfo()
	{
		_nameLable.transform.parent.gameObject.SetActive(false);
		_coinLable.transform.parent.gameObject.SetActive(false);
		
		_defaultAvatar.SetActive(true);
		_playerAvatar.gameObject.SetActive(false);
	}
	
	public void SetPlayerCoin( long coins ,bool ifTween )
	{
		if( ifTween ) {
			// Tween mode treats coins as a delta. For example, if _oldCoins is 1000, passing 150
			// tweens the label from 1000 to 1150 over 0.2 s and shows "1,150". On a UnityException
			// the final text is set directly instead.
			long start = _oldCoins;
			long end = start + coins;
			_oldCoins = end ;

			try{
				HOTweenExt.TweenLabelLongNumber(_coinLable,start,end,0.2f,EaseType.EaseOutQuad,"#,##0");
				
			}catch( UnityException ex ) {
				_coinLable.text = end.ToString("#,##0");	
			}
			
			
		}else {
			_oldCoins = coins;

			_coinLable.text = coins.ToString("#,##0");	
		}
	}
	
	public void SetPlayerAvatarType( int type )
	{
		avatarType = type;
	}
	
	public void SetPlayerAvatar(Texture2D tex)
	{
		if( tex != null )
		{
			_defaultAvatar.SetActive(false);
			_playerAvatar.mainTexture = tex;
		}
	}
	
	public void SetPlayerAvatar(int picId)
	{
		// A picId of 0 or below leaves the current avatar as it is.
		if(picId > 0)
		{
			string path = "Lobby/PersonInfo/" + StoreKeys.prefixBuiltInPic + picId;
			_playerAvatar.mainTexture = Resources.Load(path) as Texture2D;
			_defaultAvatar.SetActive(false);
			_playerAvatar.gameObject.SetActive(true);
		}
	}
	
	public 	string GetPlayerName()
	{
		return _nameLable.text;
	}
	public void SetIndex(int i)
	{
		_index = i;
	}
	public int GetIndex()
	{
		return _index;
	}
	
	public void SendCongratulationTo(GameObject go)
	{

		
	}
	
	public void OnPlayerInfoClick(GameObject go)
	{
		// The lookup is by displayed name, so players with the same name cannot be told apart.
		DALROVAN.Protocol.slot.PlayerInfo info = SlotProtoHandler.GetPlayerInfoByName(GetPlayerName());
		if (info != null)
			PlayerDetailInfo.Instance().Show(info);
	}
}
