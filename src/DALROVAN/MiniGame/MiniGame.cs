/*
 * Base class for the mini games. Each instance listens for the controller's mini game broadcast
 * and keeps the result only when its id matches _resuldId. On exit it calls the stored
 * continuation.
 */
using UnityEngine;
using System.Collections.Generic;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
	public class MiniGame : MonoBehaviour {

		[SerializeField] protected GameObject _miniGameBG;
		[SerializeField] protected GameObject _gameRoot;
		[SerializeField] protected MiniGameResultId _resuldId;
		
		protected IMiniGameResult _result;
		protected System.Action _nextAction;
		protected List<GameObject> _listReelItems;
		
		protected virtual void Awake()
		{
			this._listReelItems = new List<GameObject>();
			
			Messenger.AddListener<IMiniGameResult, System.Action>("GAME_MSG_CONTROLLER_MINIGAME_RESULT", this.OnMessage);
		}		
		
		void OnMessage(IMiniGameResult result, System.Action next)
		{
			this.OnMiniGameResult(result, next);
		}
		
		protected virtual bool OnMiniGameResult(IMiniGameResult result, System.Action next)
		{
			// Subclasses call this first and stop when it returns false, so only listeners with a
			// matching id go on.
			if(result.ResultId != (int)this._resuldId) return false;
			
			this._result = result;
			this._nextAction = next;
			
			return true;
		}
		
		protected virtual void ExitMiniGame()
		{
			// Calling the continuation moves the controller on to the next queued result.
			if(this._nextAction != null)
				this._nextAction();
		}
		
		protected virtual void DisposeAllListReelItems()
		{
			if(this._listReelItems != null)
			{
				foreach(var go in this._listReelItems)
					Object.DestroyObject(go);
				this._listReelItems.Clear();
			}
		}
	}
}
