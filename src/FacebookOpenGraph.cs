using System;
using System.Collections.Generic;

// The friends screen's invite bookkeeping beside the Facebook social kit (which holds the invitable friends, their heads
// and the invitation), and the invite reward (200 chips a friend, as InteractiveInvite gives).
public class FacebookOpenGraph
{
	static FacebookOpenGraph _inst;
	public static FacebookOpenGraph Inst { get { if (_inst == null) _inst = new FacebookOpenGraph(); return _inst; } }

	// Names already invited: their invite buttons are hidden.
	public static List<string> _excludeNames = new List<string>();
	public List<string> invitFriendIds = new List<string>();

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
