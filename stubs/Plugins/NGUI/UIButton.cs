// Stand-in for NGUI's input-driven widgets: UIButton, UIButtonScale, UIEventListener, UIProgressBar/UISlider/UIScrollBar, UIInput, UITextList, the example ChatInput.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public GameObject tweenTarget;
	public string disabledSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	string mNormalSprite;
	bool mOn = true;

	UISprite sprite { get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UISprite>(); } }

	public string normalSprite
	{
		get { if (mNormalSprite == null && sprite != null) mNormalSprite = sprite.spriteName; return mNormalSprite; }
		set { mNormalSprite = value; if (isEnabled && sprite != null) sprite.spriteName = value; }
	}

	public bool isEnabled
	{
		get { if (!enabled) return false; Collider c = GetComponent<Collider>(); return c != null ? c.enabled : mOn; }
		set
		{
			string normal = normalSprite;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			mOn = value;
			if (sprite != null && !string.IsNullOrEmpty(disabledSprite)) sprite.spriteName = value ? normal : disabledSprite;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

/// <summary>
/// This stub does nothing; NGUI's UIButtonScale scales its tween target on hover and press.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	/// <summary>
	/// Only onClick exists here; NGUI's listener also offers onPress, onHover, onDrag, onSubmit and
	/// more.
	/// </summary>
	public VoidDelegate onClick;

	void OnClick()
	{
		Collider c = GetComponent<Collider>();
		if ((c == null || c.enabled) && onClick != null) onClick(gameObject);
	}

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		if (l == null) l = go.AddComponent<UIEventListener>();
		return l;
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			if (current != null) return;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";

	/// <summary>
	/// No typing reaches this stub, so value changes only when code sets it; NGUI's UIInput also
	/// takes keyboard input while selected.
	/// </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (value == mValue) return;
			mValue = value;
			if (label != null) label.text = value;
			Run(onChange);
		}
	}

	public void Submit() { Run(onSubmit); }

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(list);
		current = null;
	}
}

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int paragraphHistory = 100;

	List<string> mLines = new List<string>();

	public void Add(string text)
	{
		mLines.Add(text);
		if (mLines.Count > paragraphHistory) mLines.RemoveAt(0);
		if (textLabel != null) textLabel.text = string.Join("\n", mLines.ToArray());
	}
}

public class ChatInput : MonoBehaviour
{
	public UITextList textList;

	public void OnSubmit()
	{
		UIInput input = GetComponent<UIInput>();
		if (textList == null || input == null) return;
		string text = NGUIText.StripSymbols(input.value);
		if (string.IsNullOrEmpty(text)) return;
		textList.Add(text);
		input.value = "";
	}
}
