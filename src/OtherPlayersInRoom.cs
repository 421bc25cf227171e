/*
 * Drives the six-seat player panel of a slot room: Show builds the seat prefab under the game root
 * and loads the room's player list, and Update then fills the seats and drains queues of join,
 * quit, spin-result and public chat notifications, taking at most one item from each queue per
 * frame. Update does nothing until SetSceneLoadedFlag(true) is called, and it reads
 * _playersInRoom, which Show fills, along with the queues that Start takes from SlotProtoHandler
 * and ChatProtoHandler. The local player's seat is SlotProtoHandler._joinTableAck.seatno, and it
 * anchors the phrase-chat button, the short-words picker and outgoing phrase bubbles. Incoming
 * chat text goes into one reused bubble that is moved onto the sender's seat for three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Protocol.chat;
using DALROVAN.Protocol.slot;

public class OtherPlayersInRoom : MonoBehaviour
{

	
	private const int PLAYER_NUM = 6;
	/// <summary>
	/// Indexed directly by seat number, so every seatno that reaches this class must be in 0..5.
	/// </summary>
	private GameObject[] _playersInfoGOs = new GameObject[PLAYER_NUM];
	private string _prefebPath = "Chat/playerInfoRoot";
	private string _leftShortWords ="Chat/leftShortWords";
	private string _rightShortWords = "Chat/rightShortWords";
	private GameObject _shortWordsItemPrefab;
	private GameObject _rightShortWordsPrefab;
	private GameObject _playerPrefeb;
	
	private GameObject _playsInfoRoot;

	private static OtherPlayersInRoom _inst;

	private UIRoot _uiRoot;

	private string _msg = "测试消息 ";
	
	public static OtherPlayersInRoom Instance
	{
		get
		{
			// Created lazily, and only when a UIRoot exists in the scene; otherwise the getter
			// returns null.
			if( _inst == null ) {

				UIRoot root = FindObjectOfType<UIRoot>();
				if( root!= null ) {
					GameObject go = new GameObject();
					go.name = "OtherPlayers";
					_inst = go.AddComponent<OtherPlayersInRoom>();
				}
			}
			return _inst;
		}
	}
	
	#region joinTable and QuitTable
	/// <summary>
	/// These lists are replaced in Start by the lists the protocol handlers fill, so the handlers
	/// and Update share the same queue objects.
	/// </summary>
	private List<SlotJoinTableNtf>	_joinTableNtfList = new List<SlotJoinTableNtf>();
	private List<SlotQuitTableNtf>	_quitTableNtfList = new List<SlotQuitTableNtf>();
	
	private List<SlotSpinResultNtf> _slotSpinResultNtf = new List<SlotSpinResultNtf>();
	
	#endregion
	private List<PlayerInfo> _playersInRoom;
	#region Chat

	private List<ChatPublicNtf> _chatPublicMsgList;


	#endregion
	private bool _isSceneLoaded;
	private bool _isInitPlayer;
	private bool _isRefreshMyCash;

	public void SetSceneLoadedFlag(bool b)
	{
		_isSceneLoaded = b;
	}
	
	public void SetRefreshMyCashFlag(bool b)
	{
		_isRefreshMyCash = b;
	}
	
	public void SetMyCash(int value)
	{
		// Before the join ack arrives there is no own seat, so the call is ignored.
		if( SlotProtoHandler._joinTableAck == null )
			return;
			
		int seatNo = SlotProtoHandler._joinTableAck.seatno;
		SetOtherPlayerInfo myInfo =  _playersInfoGOs[seatNo].GetComponent<SetOtherPlayerInfo>();
		// The non-tween mode sets an absolute total and also resets the seat's stored coin
		// baseline.
		myInfo.SetPlayerCoin(value,false);
	}
	
	void Awake()
	{
		Messenger.AddListener<int>("RefreshMyCash",SetMyCash);
		Messenger.AddListener("MSG_CLOSE_DIALOG", OnCloseChatUI);
		
		_playerPrefeb = Resources.Load(_prefebPath)as GameObject;
		_btnChatPrefeb = Resources.Load("Chat/btnChat") as GameObject;
		_shortWodsUIPrefeb = Resources.Load("Chat/shortWords") as GameObject;
		

		_shortWordsItemPrefab = Resources.Load("Chat/shortWordItem") as GameObject;
		
		// One hidden instance that ShowRoomMessage reparents and reuses for every incoming
		// message.
		_leftMsgPrefebGO = Instantiate(_shortWordsItemPrefab) as GameObject;
		_leftMsgPrefebGO.SetActive(false);

		
	}
	void Start () 
	{
        _joinTableNtfList = SlotProtoHandler.GetSlotJoinTableNtf();
		_quitTableNtfList = SlotProtoHandler.GetSlotQuitTableNtf();
		_slotSpinResultNtf = SlotProtoHandler.GetSlotSpinResultNtf();
		_chatPublicMsgList = ChatProtoHandler.GetChatPublicNtfMsgList();
	}

	void OnChangeButtonStateWithSpin(bool state)
	{
		// Only a false state triggers the effect: each existing seat scales up to 1.1 and plays
		// back 0.8 s later, so every seat needs a TweenScale component.
		if(state == false)
		{
			for(int i=0;i<_playersInfoGOs.Length;++i)
			{
				if(_playersInfoGOs[i] == null)
					continue;
				TweenScale tween = _playersInfoGOs[i].GetComponent<TweenScale>();
				tween.from = Vector3.one;
				tween.to = new Vector3(1.1f,1.1f,1.1f);
				tween.PlayForward();
				StartCoroutine(Utilities.DelayAction(0.8f, () => tween.PlayReverse()));
			}
		}
	}
	
	public void Show()
	{
		// A second Show while the root is active does nothing, so seats are not rebuilt twice.
		if( _playsInfoRoot != null && _playsInfoRoot.activeSelf )
			return;
		
		if( SlotBase.Inst.GameRoot != null ) {
			_playsInfoRoot = NGUITools.AddChild(SlotBase.Inst.GameRoot.transform.parent.gameObject,_playerPrefeb);
			_playsInfoRoot.name = "OtherPlayersRoot";
			
			for( int i = 0; i < _playsInfoRoot.transform.childCount;i++ ) {
				// Seat children are looked up by the names "0", "1", ..., so child i of the prefab
				// must be named i, and there can be at most PLAYER_NUM of them.
				_playersInfoGOs[i] = _playsInfoRoot.transform.FindChild(i.ToString()).gameObject;
				if( _playersInfoGOs[i] != null )
					_playersInfoGOs[i].name = i.ToString();
				else
					Debug.LogError("OtherPlayersRoot Get null child");
			}
		}
		_playersInRoom = SlotProtoHandler.GetUsersInRoom(0);
		// Clearing the flag makes the next Update after scene load fill the seats from
		// _playersInRoom.
		_isInitPlayer = false;
	}
	
	
	public void UpdatePlayerInfo(List<PlayerInfo> playersInfo )
	{
		for(int i = 0; i < playersInfo.Count; ++i )
		{
			PlayerInfo info = playersInfo[i];
			// Seats are not cleared first: a seat missing from the list keeps whatever it showed
			// before.
			if( _playersInfoGOs[info.seatno] != null ) {
				
				SetOtherPlayerInfo item =  _playersInfoGOs[info.seatno].GetComponent<SetOtherPlayerInfo>();
				if( item != null ) {
					item.InitPlayerInfo();
					item.SetIndex(info.seatno);
					item.SetPlayerName(info.nickname);
					item.SetPlayerCoin(info.chips,false);
					item.SetPlayerAvatar(info.picID);
				}
			}
		}
		ShowPhraseChatBtn();
	}
	
	private GameObject _btnChatPrefeb;
	private GameObject _btnChatGO;
	public void ShowPhraseChatBtn()
	{
		if( SlotProtoHandler._joinTableAck != null )
		{	
			int index = SlotProtoHandler._joinTableAck.seatno;
			// The button is created once on the local seat and then only moved and reactivated.
			if( _btnChatGO == null )
				_btnChatGO = NGUITools.AddChild(_playersInfoGOs[index],_btnChatPrefeb);
			_btnChatGO.transform.localPosition = new Vector3(50,20,0);
			_btnChatGO.SetActive(true);
		}
	}
	
	private GameObject _shortWodsUIPrefeb;
	private GameObject _shortWordsUIGO;
	private Vector3 _leftPos1 = new Vector3(140,0,0);
	private Vector3 _leftPos2 = new Vector3(140,120,0);
	private Vector3 _rightPos1 = new Vector3(-140,0,0);
	private Vector3 _rightPos2 = new Vector3(-140,120,0);
	public void ShowShortWordsUI()
	{
		if( SlotProtoHandler._joinTableAck != null )
		{
			int index = SlotProtoHandler._joinTableAck.seatno;
			if( _shortWordsUIGO == null ) {
				_shortWordsUIGO = NGUITools.AddChild(_playersInfoGOs[index],_shortWodsUIPrefeb);
				// Seat 2 gets (140,120) and seat 5 gets (-140,120); seats 0 and 1 get (140,0), and
				// seats 3 and 4 get (-140,0). For example, seat 4 fails the first three tests and
				// takes _rightPos1. The position is set only when the picker is first created.
				if( index == 2)
					_shortWordsUIGO.transform.localPosition = _leftPos2;
				else if( index == 5)
					_shortWordsUIGO.transform.localPosition = _rightPos2;
				else if( index < 2)
					_shortWordsUIGO.transform.localPosition = _leftPos1;
				else if( index > 2)
					_shortWordsUIGO.transform.localPosition = _rightPos1;
			}
			_shortWordsUIGO.SetActive(true);
		}
	}
	
	public void ShowShortWords( GameObject go )
	{
		int index = SlotProtoHandler._joinTableAck.seatno;
		// The clicked phrase item is cloned and shown on the own seat at (130,30). The clone is
		// destroyed after 3 s, and the chat button comes back at 3.5 s, after the bubble is gone.
		GameObject cloneGO = Instantiate(go) as GameObject;
		cloneGO.SetActive(false);
		cloneGO.transform.parent = _playersInfoGOs[index].transform;
		cloneGO.transform.localPosition = new Vector3(130,30,0);
		cloneGO.transform.localScale = Vector3.one;
		cloneGO.SetActive(true);
		
		UILabel label = cloneGO.GetComponentInChildren<UILabel>();
		
		OnSendRoomMessage(label.text);
		Destroy(cloneGO,3.0f);
		
		StartCoroutine(Utilities.DelayAction(3.5f, () => ShowPhraseChatBtn()));
	}
	
	private void OnSendRoomMessage( string msg)
	{
		string uid = DataStoreAgent.Instance().Uid;
		ChatProtoHandler.ChatPublicReq(uid, 2, msg);
	}
	private void OnRoomMessageNotify( ChatPublicNtf ntf ){
		PlayerInfo player = SlotProtoHandler.GetPlayerInfoByUID(ntf.fromUserId);
		// A sender whose UID has no known player is dropped; the bubble update is queued through
		// Dispatcher.main.
		if( player != null ) {
			Debug.Log("OnRoomMessageNotify fromId: "+ntf.fromUserId + " : seatno " + player.seatno + " msg: " + ntf.chatInfo.content);
			Dispatcher.main.dispatchAsync(() => {
				Instance.ShowRoomMessage(player.seatno,ntf.chatInfo.content);
			});
		}
	}
	private GameObject _leftMsgPrefebGO;
	private GameObject _rightMsgPrefebGO;
	public void ShowRoomMessage(int seatno, string msg)
	{	
		if( _playersInfoGOs[seatno] != null ) {
			// Seats 0-2 put the bubble at +130 on x and seats 3-5 at -130, matching the left and
			// right sides of the table.
			if( seatno < 3 ){
				_leftMsgPrefebGO.transform.parent = _playersInfoGOs[seatno].transform;
				_leftMsgPrefebGO.transform.localScale = Vector3.one;
				_leftMsgPrefebGO.transform.localPosition = new Vector3(130,30,0);
			}else{
				_leftMsgPrefebGO.transform.parent = _playersInfoGOs[seatno].transform;
				_leftMsgPrefebGO.transform.localScale = Vector3.one;
				_leftMsgPrefebGO.transform.localPosition = new Vector3(-130,30,0);
			}

			Transform label = _leftMsgPrefebGO.transform.FindChild("Label");
			UILabel l = label.gameObject.GetComponent<UILabel>();
			if( l != null )
				l.text = msg;

			_leftMsgPrefebGO.SetActive(true);
			
			// Each message starts its own 3 s timer, which hides the shared bubble and restores
			// the chat button.
			StartCoroutine( Utilities.DelayAction(3.0f, () => {
				_leftMsgPrefebGO.SetActive(false);
				ShowPhraseChatBtn();
			}) );
		}
	}

	/// <summary>
	/// Runs synchronously up to its single yield, so the seat is filled as soon as StartCoroutine
	/// is called.
	/// </summary>
	public IEnumerator JoinPlayerToSeat( SlotJoinTableNtf playerInfo)
	{
		int index = playerInfo.player.seatno;
		SetOtherPlayerInfo item =  _playersInfoGOs[index].GetComponent<SetOtherPlayerInfo>();
		if( item != null ) {
			item.InitPlayerInfo();
			item.SetIndex(playerInfo.player.seatno);
			item.SetPlayerName(playerInfo.player.nickname);
			item.SetPlayerCoin(playerInfo.player.chips,false);
			item.SetPlayerAvatar(playerInfo.player.picID);
		}
		yield return null;
	}

	public IEnumerator PlayerQuitTable(SlotQuitTableNtf item)
	{
		int index = item.seatno;
		SetOtherPlayerInfo playerItem = _playersInfoGOs[index].GetComponent<SetOtherPlayerInfo>();
		
		if( playerItem != null )
			playerItem.DisablePlayerInfo();
		yield return null;
	}

	public IEnumerator SlotSpinResultNtf( SlotSpinResultNtf ntf)
	{
		SetOtherPlayerInfo playerItem = _playersInfoGOs[ntf.seatno].GetComponent<SetOtherPlayerInfo>();
		
		if( playerItem != null && !string.IsNullOrEmpty(playerItem.GetPlayerName())) {
			// Only the net change is applied, as a tween from the seat's last total. For example,
			// a bet of 100 and a win of 250 add 150.
			long delta = ntf.winChips - ntf.betChips;
			playerItem.SetPlayerCoin(delta,true);
		}
		yield return null;
	}


	void Update()
	{
		if( !_isSceneLoaded )
			return;
		if( _playersInRoom.Count > 0 && !_isInitPlayer) {
			UpdatePlayerInfo(_playersInRoom);
			_isInitPlayer = true;
		}
		
		if( _joinTableNtfList.Count > 0 )
		{	
			// Each list serves as its own lock object; one item is taken per frame, so a burst of
			// notifications is spread over several frames.
			lock(_joinTableNtfList)
			{
				StartCoroutine( JoinPlayerToSeat(_joinTableNtfList[0]) ) ;
				_joinTableNtfList.RemoveAt(0);
			}
		}


		if( _quitTableNtfList.Count > 0 )
		{	
			lock(_quitTableNtfList)
			{
				StartCoroutine( PlayerQuitTable(_quitTableNtfList[0]) );
				_quitTableNtfList.RemoveAt(0);
			}
			
		}		
		
		if( _slotSpinResultNtf.Count > 0 )
		{	
			lock(_slotSpinResultNtf)
			{
				StartCoroutine( SlotSpinResultNtf(_slotSpinResultNtf[0]) );
				_slotSpinResultNtf.RemoveAt(0);
			}
		}	
		
		if( _chatPublicMsgList.Count > 0 )
		{
			lock(_chatPublicMsgList)
			{
				OnRoomMessageNotify(_chatPublicMsgList[0]);
				_chatPublicMsgList.RemoveAt(0);
			}
		}
	}

	void OnCloseChatUI()
	{
		// Registered in Awake for "MSG_CLOSE_DIALOG"; the chat button reappears 0.5 s after the
		// picker is hidden.
		if( _shortWordsUIGO != null )
			_shortWordsUIGO.SetActive(false);
		StartCoroutine(Utilities.DelayAction(0.5f, () => Instance.ShowPhraseChatBtn()));
	}
	
	public void ResolutionAdapter(GameObject go)
	{
		if( null == _uiRoot )
			_uiRoot = FindObjectOfType<UIRoot>() as UIRoot;
		// Requires Show to have created _playsInfoRoot. All four anchors go to the UIRoot with
		// zero offsets, so the seat root stretches to fill the screen at any resolution.
		UIWidget rectInfoWidget = _playsInfoRoot.GetComponent<UIWidget>();
		rectInfoWidget.leftAnchor.target = _uiRoot.transform;
		rectInfoWidget.leftAnchor.relative = 0f;
		rectInfoWidget.leftAnchor.absolute = 0;
		rectInfoWidget.rightAnchor.target = _uiRoot.transform;
		rectInfoWidget.rightAnchor.relative = 0f;
		rectInfoWidget.rightAnchor.absolute = 0;
		
		rectInfoWidget.topAnchor.target = _uiRoot.transform;
		rectInfoWidget.topAnchor.relative = 0f;
		rectInfoWidget.topAnchor.absolute = 0;
		rectInfoWidget.bottomAnchor.target = _uiRoot.transform;
		rectInfoWidget.bottomAnchor.relative = 0f;
		rectInfoWidget.bottomAnchor.absolute = 0;
		rectInfoWidget.ResetAndUpdateAnchors();
	}
}
