/*
 * Gives coroutine waits that respect a shared pause flag, and announces every change of that flag
 * through OnPaused.
 */
using System;
using System.Collections;
using UnityEngine;


public static class GameClock {
	private static bool _paused;
	public static event Action<bool> OnPaused;
	public static IEnumerator WaitForSeconds (float time) {
		float lastTime = Time.time;
		float elapsed = 0f;
		// Only unpaused frames count: waiting 2 seconds with 1 second of pause in the middle takes
		// about 3 seconds of game time.
		while (elapsed < time) {
			if (!Paused) {
				elapsed += Time.time - lastTime;
			}
			lastTime = Time.time;
			yield return new WaitForEndOfFrame();
		}
	}
	public static Coroutine WaitForSeconds(MonoBehaviour mb,float time) {
		return mb.StartCoroutine(WaitForSeconds(time));
	}
	
	public static IEnumerator WaitUntilSeconds (float time) {
		// Unity's own wait runs first regardless of pause; the loop then holds on only while still
		// paused.
		yield return new WaitForSeconds(time);
		while (Paused) {
			yield return new WaitForEndOfFrame();
		}
	}
	public static Coroutine WaitUntilSeconds(MonoBehaviour mb,float time) {
		return mb.StartCoroutine(WaitUntilSeconds(time));
	}
	public static bool Paused{
		get {
			return _paused;
		}
		set{
			_paused = value;
			if (OnPaused != null){
				OnPaused.Invoke(_paused);
			}
		}
	}
}
