/*
 * Lazily instantiated panel listing the player's invitable Facebook friends. Awake initialises and
 * logs into the SDK as needed, then fetches the friends. When a list arrives, it hides the loading
 * indicator and lays out one item per friend in two columns. Avatars come from the SDK's cache by
 * name, or are downloaded and then cached. Invite-all sends to every collected id and stores a
 * local flag; on later openings that flag disables the button and hides the per-friend buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendsUI : MonoBehaviour {
	[SerializeField] Transform _viewRoot;
	[SerializeField] Transform _loading;
    [SerializeField] UIButton _btnInviteAll;
	
	GameObject _userPrefeb;
	DALROVANSocialKitFacebook sk;
	int tryCnt = 0;
	static FriendsUI _instance;

	float _row2StartX = 220;
	float _itemHeight = 105;
         bool _isInvitedAll=false;
	int MAX_TRY = 5;
	List<FriendsItemUI> _friendTrans = new List<FriendsItemUI>();
	List<Transform> choosedFriends = new List<Transform>();
	public static FriendsUI Inst
	{
		get{
			if(null == _instance){
				// The panel is built from the "friendsUI" prefab under the root the first time it
				// is accessed.
				var obj = PrefebFactory.CreateInRoot("friendsUI");
				_instance = obj.GetComponent<FriendsUI>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_userPrefeb = Resources.Load<GameObject>("Prefabs/fbFriendInfo");
		InitSdk();
	}
	//login and sns query
	void InitSdk()
	{
		sk= DALROVANSocialKitFacebook.Inst();
		// Three paths end in GetMyInvitableFriends: init then login, login only, or fetching
		// directly. If init fails, nothing further happens and the loading indicator stays
		// visible.
		if(!sk.hasInited()){
			sk.Init((bool result)=>
			        {
				if(result){
					Facebook.Unity.FB.ActivateApp();
					Debug.Log("InitSdk sk.Init,result: "+ result );
					sk.Login((int loginResult)=>
					         {
						Debug.Log("InitSdk sk.Login,result: "+ loginResult );
						sk.GetMyInvitableFriends(list => QueryCallback(list != null));
					});
				}
			});
		}else{
			Debug.Log("InitSdk sk.hasLoggedIn,hasLoggedIn: "+ sk.hasLoggedIn() );
			if(!sk.hasLoggedIn())
				sk.Login((int result)=>sk.GetMyInvitableFriends(list => QueryCallback(list != null)));
			else
				sk.GetMyInvitableFriends(list => QueryCallback(list != null));
				
		}
	}
	void Start()
	{
        if(LocalStorageHelper.GetMiscIntConf("invite_all") == 1)
			 _isInvitedAll = true;
		if(_isInvitedAll)
			_btnInviteAll.isEnabled = false;
	}
	/// <summary>
	/// Only a non-null list hides the loading indicator and builds the items.
	/// </summary>
	void QueryCallback(bool result)
	{
		if(result)
		{
			_loading.gameObject.SetActive(false);
			InitFriendsInfo();
		}
	}
	
	void InitFriendsInfo()
	{
		var list = sk.myInvitableFriends;
		if(list==null) return;
		var count = list.Count;
		// Even indices go in the left column at x = -220 and odd ones in the right at x = +220,
		// with row i/2 placed 105 units down. For example, i = 5 lands in row 2 at (220, -210).
		for(int i =0;i<count;i++)
		{
			var itemNo = i;
			var index = itemNo/2;
			var item = list[itemNo];
            // Collects each friend's id into the shared list that invite-all sends to.
            FacebookOpenGraph.Inst.invitFriendIds.Add(item.userId);

			var inst = GameObject.Instantiate(_userPrefeb) as GameObject;
			inst.name = i.ToString();
			inst.transform.parent = _viewRoot;
			inst.transform.localScale = new Vector3(1,1,1);
			if(i%2==0)
				inst.transform.localPosition = new Vector3(-_row2StartX,-index*_itemHeight,0);
			else
				inst.transform.localPosition = new Vector3(_row2StartX,-index*_itemHeight,0);
			if(_isInvitedAll)
			{
				var btn = inst.transform.FindChild("btnInvite").gameObject;
				btn.SetActive(false);
			}
			var itemUI = inst.gameObject.GetComponent<FriendsItemUI>();
			_friendTrans.Add(itemUI);
			itemUI.SetName(item.userName);
			itemUI.gameObject.SetActive(true);
			// Lets the item find its own friend when its invite button is clicked.
			itemUI.index = itemNo;
			Texture2D tex;
			if(sk.myInvitableFriendHead.TryGetValue(item.userName,out tex))
			{
				itemUI.SetFrindsHeadTexture(tex);
			}
			else 
				StartCoroutine(GetFriendPic(item.picUrl,item.userName,(tex2d,name)=>{
					itemUI.SetFrindsHeadTexture(tex2d);
					if(sk.myInvitableFriendHead.ContainsKey(name))
						sk.myInvitableFriendHead.Remove(name);
					sk.myInvitableFriendHead.Add(name,tex2d);
				}));
		}
	}
	/// <summary>
	/// Waits for the request to finish. On error it logs and passes nulls to the callback;
	/// otherwise it passes the texture and the name.
	/// </summary>
	IEnumerator GetFriendPic(string url,string name,System.Action<Texture2D,string> cb)
	{
		WWW w = new WWW(url);
		yield return w;
		if(!string.IsNullOrEmpty(w.error))
		{
			Debug.LogError("GetFriendPic  failed "+ w.error);
			cb(null,null);
			yield break;
		}
		else
		{
			cb(w.texture,name);
		}
	}
	public void OnClickBtnInviteAll()
	{
		// Does nothing when no ids have been collected.
		if(FacebookOpenGraph.Inst.invitFriendIds.Count == 0) return;
		var ids = FacebookOpenGraph.Inst.invitFriendIds;
		sk.SendInvitation(ids,(int reslut)=>
		{
			if(reslut==-1)
				return;
            // The flag is stored only when the result is not -1. The reward then gets a null name
            // and the total id count.
            LocalStorageHelper.UpdateMiscIntConf("invite_all",1);
			FacebookOpenGraph.InviteFriendsRewards(null,ids.Count.ToString());
		});
	}
	public bool IsShowing()
	{
		return gameObject.activeInHierarchy;
	}
	public void Show()
	{
		if(gameObject.activeInHierarchy)
			return;
		gameObject.SetActive(true);
	}
	/// <summary>
	/// Clearing the singleton before the delayed destroy makes Inst build a fresh panel, even
	/// during the 0.4 second wait.
	/// </summary>
	public void Close()
	{
		_instance = null;
		GameObject.Destroy(gameObject,0.4f);
	}
}
