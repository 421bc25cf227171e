// Stand-in for NGUI's NGUITools and NGUIText helpers, and the drivers UIScrollView, UIPlayTween.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent) { return Place(new GameObject(), parent); }

	public static GameObject AddChild(GameObject parent, GameObject prefab) { return Place(UnityEngine.Object.Instantiate(prefab) as GameObject, parent); }

	static GameObject Place(GameObject go, GameObject parent)
	{
		if (go == null || parent == null) return go;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static T AddWidget<T>(GameObject go, int depth) where T : UIWidget
	{
		GameObject child = AddChild(go);
		child.name = typeof(T).Name.StartsWith("UI") ? typeof(T).Name.Substring(2) : typeof(T).Name;
		T w = child.AddComponent<T>();
		w.depth = depth;
		return w;
	}

	// activating an object whose children are all inactive activates them too, down the tree
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform); else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		// A null go throws here, where NGUI returns null.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}

public static class NGUIText
{
	static readonly Regex Symbol = new Regex(@"\[(-|/?[bisuc]|/?sub|/?sup|url=[^\]]*|/url|[0-9A-Fa-f]{2}|[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})\]");

	public static string StripSymbols(string text) { return text == null ? null : Symbol.Replace(text, ""); }
}

public class UIScrollView : MonoBehaviour
{
	Vector3 mStartPos;
	Vector2 mStartOffset;

	void Awake()
	{
		mStartPos = transform.localPosition;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) mStartOffset = p.clipOffset;
	}

	// back to where the content started: the panel's first position and clip offset
	public void ResetPosition()
	{
		// NGUI instead recomputes the position from the content bounds and its content pivot.
		transform.localPosition = mStartPos;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.clipOffset = mStartOffset;
	}
}

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;
	public bool resetOnPlay;
	public bool includeChildren;

	/// <summary>
	/// This stub plays only when Play is called; NGUI's UIPlayTween also starts itself on its
	/// trigger, which is a click by default.
	/// </summary>
	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		if (playDirection == AnimationOrTween.Direction.Reverse) forward = !forward;
		foreach (UITweener tw in go.GetComponentsInChildren<UITweener>(true))
		{
			if (!includeChildren && tw.gameObject != go) continue;
			if (resetOnPlay) { tw.Play(forward); tw.ResetToBeginning(); }
			tw.Play(forward);
		}
	}
}
