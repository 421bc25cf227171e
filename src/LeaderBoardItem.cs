/*
 * Leaderboard entry data. The MonoBehaviour holds rank, picture id, name and coins along with its
 * label and texture references.
 */
using UnityEngine;

using DALROVAN.Protocol;
using DALROVAN.Protocol.slot;

public class LeaderBoardItem : MonoBehaviour
{
	public int order;
	public int picID;
	public string name;
	public int coin;
	
	public UILabel _nameLabel;	
	public UILabel _coinLabel;
	public UITexture _userPic;


    void Start()
    {
	
	}
	void Update()
    {
		
	}

}

/// <summary>
/// Carries the same four data fields without any UI references, so it can exist outside a scene.
/// </summary>
public class DefLeaderBoardItem
{
	public int order;
	public int picID;
	public string name;
	public int coin;
	
}
