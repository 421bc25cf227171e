/*
 * Queues actions from any caller and runs them on the main loop, one per frame: Update takes the
 * oldest queued action and starts a coroutine that runs it after the frame has finished rendering.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Dispatcher:MonoBehaviour
{
	private static Dispatcher _instance;
	public static Dispatcher main{
		get{
			if (null != _instance)return _instance;
			_instance = (Dispatcher)GameSingleton.GetInstance("Dispatcher");
			return _instance;
		}
	}
	private void Awake(){
		DontDestroyOnLoad(this);
		_instance=this;
		useGUILayout=false;
	}
	public delegate IEnumerator DispatchFunction();
	List<Action> _actions=new List<Action>();
	//----------------------------Main Thread Call-----------------------
	private void Update(){
		// The lock shares the list with dispatchAsync; with three actions queued, they start on
		// three successive frames, oldest first.
		lock (_actions){
			if(_actions.Count==0)return;
			Action func=_actions[0];
			_actions.RemoveAt(0);
			StartCoroutine(doActionAsyncFunc(func));
		}
	}
	public void dispatchAsync(Action action){
		lock (_actions){
			_actions.Add(action);
		}
	}
	private IEnumerator doActionAsyncFunc(Action action){
		yield return new WaitForEndOfFrame();
		action();
	}
}
