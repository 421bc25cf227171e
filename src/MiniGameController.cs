/*
 * Runs a list of mini game results one after another. It broadcasts the first with a continuation
 * that recurses on the rest, and calls nextAction once the list is empty.
 */
using UnityEngine;
using DALROVAN.Data;

public class MiniGameController : MonoBehaviour{

	static private MiniGameController _instance;
	static public MiniGameController Instance{
		get{return _instance;}
	}
	
	void Awake () {
		_instance = this;
	}
	
	public void ProcessMiniGame(IMiniGameResult[] arrayMiniGame, System.Action nextAction)
	{
		if(arrayMiniGame.Length == 0)
		{
			nextAction();
			return;
		}
		
		IMiniGameResult result = arrayMiniGame[0];
		IMiniGameResult[] arrayNewMiniGame = Utilities.RemoveArrayElementAtIndex<IMiniGameResult>(0, arrayMiniGame);

		// For [A, B]: A is broadcast; when A exits, B is broadcast; when B exits, the empty call
		// runs nextAction.
		System.Action cbt = ()=>{
			this.ProcessMiniGame(arrayNewMiniGame, nextAction);
		};

		Messenger.Broadcast<IMiniGameResult, System.Action>("GAME_MSG_CONTROLLER_MINIGAME_RESULT", result, cbt);
	}
}
