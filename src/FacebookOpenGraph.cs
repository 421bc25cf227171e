using System;
using System.Collections.Generic;
using UnityEngine;

// The friends screen's invitable-friend state over the Facebook social kit, and the invite reward (200 chips a friend, as InteractiveInvite gives).
public class FacebookOpenGraph
{
	static FacebookOpenGraph _inst;
	public static FacebookOpenGraph Inst { get { if (_inst == null) _inst = new FacebookOpenGraph(); return _inst; } }

	// Names already invited: their invite buttons are hidden.
	public static List<string> _excludeNames = new List<string>();
	public List<DALROVANSocialKitPlayerProfile> invitableUsers;
	public Dictionary<string, Texture2D> invitableUserHead = new Dictionary<string, Texture2D>();
	public List<string> invitFriendIds = new List<string>();

	public void GetInvitableFriends(Action<bool> cb)
	{
		DALROVANSocialKitFacebook.Inst().GetMyInvitableFriends(list => {
			invitableUsers = list;
			cb(list != null);
		});
	}

	// Answers the kit's result and the number of friends invited.
	public static void SendInvitation(List<string> ids, Action<int, string> cb)
	{
		DALROVANSocialKitFacebook.Inst().SendInvitation(ids, result => cb(result, ids.Count.ToString()));
	}

	public static void InviteFriendsRewards(string name, string count)
	{
		if (name != null)
			_excludeNames.Add(name);
		int n;
		int.TryParse(count, out n);
		int? left = LocalStorageHelper.GetMiscIntConf("max_invite_times");
		if (left != null)
		{
			n = Math.Min(n, left.Value);
			LocalStorageHelper.UpdateMiscIntConf("max_invite_times", left.Value - n);
		}
		if (n > 0)
			DataStoreAgent.Instance().modifyUserChip(n * 200, true);
	}
}
