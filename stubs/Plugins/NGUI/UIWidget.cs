// Stand-in for NGUI's UIRect, UIWidget and the drawn widgets (UILabel, UISprite, UI2DSprite, UITexture), UIPanel and UIRoot.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f), rightAnchor = new AnchorPoint(1f), bottomAnchor = new AnchorPoint(0f), topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>
	/// This is empty here. NGUI's UIRect finds each anchor target's rectangle and camera at this
	/// point.
	/// </summary>
	public void ResetAnchors() { }

	/// <summary>
	/// Anchors move the widget only when this is called. NGUI's UIRect also updates them on its
	/// own, by default every frame.
	/// </summary>
	public void ResetAndUpdateAnchors() { ResetAnchors(); OnAnchor(); }

	protected virtual void OnAnchor() { }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public Material material;

	public override float alpha { get { return color.a; } set { color.a = value; } }

	public Vector2 localSize { get { return new Vector2(width, height); } }

	protected override void OnAnchor()
	{
		Vector3 p = transform.localPosition;
		float l = p.x - width / 2f, r = p.x + width / 2f, b = p.y - height / 2f, t = p.y + height / 2f;
		if (leftAnchor.target != null) l = Edge(leftAnchor, true);
		if (rightAnchor.target != null) r = Edge(rightAnchor, true);
		if (bottomAnchor.target != null) b = Edge(bottomAnchor, false);
		if (topAnchor.target != null) t = Edge(topAnchor, false);
		width = Mathf.RoundToInt(r - l);
		height = Mathf.RoundToInt(t - b);
		transform.localPosition = new Vector3((l + r) / 2f, (b + t) / 2f, p.z);
	}

	// the anchor's edge in the parent's space: a point of the target's rectangle (centred on the target)
	float Edge(AnchorPoint a, bool x)
	{
		Vector2 size = SizeOf(a.target);
		float off = ((x ? size.x : size.y) * (a.relative - 0.5f) + a.absolute) * (x ? a.target.lossyScale.x : a.target.lossyScale.y);
		Vector3 w = a.target.position + (x ? new Vector3(off, 0f, 0f) : new Vector3(0f, off, 0f));
		Vector3 lp = transform.parent != null ? transform.parent.InverseTransformPoint(w) : w;
		return x ? lp.x : lp.y;
	}

	static Vector2 SizeOf(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null) return w.localSize;
		if (t.GetComponent<UIRoot>() != null || t.GetComponent<UIPanel>() != null) return UIPanel.WindowSize(t);
		return Vector2.zero;
	}
}

public class UIBasicSprite : UIWidget
{
	float mFill = 1f;
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UI2DSprite : UIBasicSprite
{
	public Sprite sprite2D;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	public Vector2 clipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public Vector2 GetWindowSize() { return WindowSize(transform); }

	// the screen in the UI's virtual pixels: the root's height, the screen's aspect
	internal static Vector2 WindowSize(Transform t)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(t.gameObject);
		float h = root != null ? root.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / (float)Screen.height, h);
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	/// <summary>
	/// This always gives manualHeight, whatever the screen size. NGUI's UIRoot follows the screen
	/// height under its flexible scaling style.
	/// </summary>
	public int activeHeight { get { return manualHeight; } }
}
