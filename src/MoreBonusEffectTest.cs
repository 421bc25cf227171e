/*
 * An IMGUI test panel whose five buttons each broadcast GAME_MSG_MORE_BONUS_EFFECT through
 * `Messenger` with the arguments (100, X, true). Only the second integer differs, ranging over 80,
 * 150, 400, 1000 and 10 according to the button's label.
 */
using UnityEngine;

public class MoreBonusEffectTest : MonoBehaviour {
	
	void OnGUI ()
	{
		if (GUI.Button(new Rect(40,80,200,50),"bigWin")) {
			Messenger.Broadcast<int,int,bool>("GAME_MSG_MORE_BONUS_EFFECT",100,80,true);
		}
		if (GUI.Button(new Rect(40,130,200,50),"HugeWin")) {
			Messenger.Broadcast<int,int,bool>("GAME_MSG_MORE_BONUS_EFFECT",100,150,true);
		}
		if (GUI.Button(new Rect(40,230,200,50),"MegaWin")) {
			Messenger.Broadcast<int,int,bool>("GAME_MSG_MORE_BONUS_EFFECT",100,400,true);
		}
		if (GUI.Button(new Rect(40,280,200,50),"Jackpot")) {
			Messenger.Broadcast<int,int,bool>("GAME_MSG_MORE_BONUS_EFFECT",100,1000,true);
		}
		if (GUI.Button(new Rect(40,330,200,50),"5OfKind")) {
			Messenger.Broadcast<int,int,bool>("GAME_MSG_MORE_BONUS_EFFECT",100,10,true);
		}
	}
}
