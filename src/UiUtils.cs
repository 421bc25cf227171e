/*
 * Spawns a named UILabel under the scene's UIRoot, or at the scene root if there is none, and
 * destroys it after lifeTime seconds.
 */
using UnityEngine;

// Small UI helpers of the test scenes.
public static class UiUtils
{
	public static void CreateTextLabel(Vector3 pos, string text, float lifeTime, string name)
	{
		GameObject go = new GameObject(name);
		UIRoot root = Object.FindObjectOfType<UIRoot>();
		if (root != null)
			go.transform.parent = root.transform;
		go.transform.localPosition = pos;
		go.AddComponent<UILabel>().text = text;
		Object.Destroy(go, lifeTime);
	}
}
