/*
 * One row of the Facebook friend list: shows a name and an avatar, and invites the friend stored
 * at its index in the SDK's invitable friends list.
 */
using UnityEngine;

public class FriendsItemUI : MonoBehaviour {
	[SerializeField] UILabel _nameLabel;
	[SerializeField] UITexture _userHead;
	public int index;
	
	public void OnBtnInviteClick()
	{
		Debug.Log("index: "+ index + " name: "+ _nameLabel.text);
		// index must equal this friend's position in myInvitableFriends, as assigned by FriendsUI.
		var item = DALROVANSocialKitFacebook.Inst().myInvitableFriends[index];
		var list = new System.Collections.Generic.List<string>();
		list.Add(item.userId);
		DALROVANSocialKitFacebook.Inst().SendInvitation(list,(int reslut)=>
		                        {
					// A result of -1 grants no reward. Any other result rewards one invite, under
					// this row's name.
					if(reslut==-1)
						return;
					FacebookOpenGraph.InviteFriendsRewards(_nameLabel.text,list.Count.ToString());
		});
	}
	public void SetName(string name)
	{
		_nameLabel.text = name;
		// Hides the invite button when the name exactly matches any entry in the exclude list.
		int len = FacebookOpenGraph._excludeNames.Count;
		for(int i=0;i<len;i++)
		    if(string.Equals(name,FacebookOpenGraph._excludeNames[i]))
				transform.FindChild("btnInvite").gameObject.SetActive(false);
	}
	public void SetFrindsHeadTexture(Texture2D tex)
	{
		_userHead.mainTexture = tex;
	}
}
