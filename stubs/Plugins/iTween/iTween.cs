// Stand-in for iTween: a component added to the target that moves, scales or rotates it each Update, then calls "oncomplete" by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutSine, easeOutCubic, easeInQuad, easeOutQuad, easeOutExpo }
	public enum LoopType { none, loop }

	string type;
	Hashtable args;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop;
	bool local, begun, running;
	Vector3 from, to;
	Vector3[] path;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Hash("scale", scale, "time", time), "scale"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) { t.enabled = false; Destroy(t); }
	}

	public static float PathLength(Vector3[] path)
	{
		Vector3[] cps = ControlPoints(path);
		Vector3 prev = Interp(cps, 0f);
		float length = 0f;
		int n = path.Length * 20;
		for (int i = 1; i <= n; i++) { Vector3 pt = Interp(cps, (float)i / n); length += Vector3.Distance(prev, pt); prev = pt; }
		return length;
	}

	public static void DrawPath(Vector3[] path) { }
	public static void DrawLineGizmos(Vector3[] line, Color color) { }
	public static void DrawPathGizmos(Vector3[] path, Color color) { }

	static void Launch(GameObject target, Hashtable args, string type)
	{
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.args = args;
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) t.ease = args["easetype"] is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)args["easetype"], true) : (EaseType)args["easetype"];
		if (args.Contains("looptype")) t.loop = (LoopType)args["looptype"];
		if (args.Contains("islocal")) t.local = (bool)args["islocal"];
	}

	static Vector3[] ControlPoints(Vector3[] path)
	{
		int n = path.Length;
		Vector3[] c = new Vector3[n + 2];
		Array.Copy(path, 0, c, 1, n);
		c[0] = c[1] + (c[1] - c[2]);
		c[n + 1] = c[n] + (c[n] - c[n - 1]);
		if (c[1] == c[n]) { c[0] = c[n - 1]; c[n + 1] = c[2]; }
		return c;
	}

	static Vector3 Interp(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int cur = Math.Min((int)Math.Floor(t * sections), sections - 1);
		float u = t * sections - cur;
		Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
		return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.easeInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
			default: return t;
		}
	}

	static float Turn(float a, float b) { float d = (b - a) % 360f; return d > 180f ? d - 360f : d < -180f ? d + 360f : d; }

	Vector3 pos { get { return local ? transform.localPosition : transform.position; } set { if (local) transform.localPosition = value; else transform.position = value; } }

	void Begin()
	{
		foreach (iTween t in GetComponents<iTween>())
			if (t != this && t.running && t.type == type) { t.enabled = false; Destroy(t); }
		float dist = 0f;
		if (type == "scale") { from = transform.localScale; to = (Vector3)args["scale"]; }
		else if (type == "rotate")
		{
			from = local ? transform.localEulerAngles : transform.eulerAngles;
			Vector3 e = (Vector3)args["rotation"];
			to = from + new Vector3(Turn(from.x, e.x), Turn(from.y, e.y), Turn(from.z, e.z));
		}
		else if (args.Contains("path"))
		{
			Vector3[] p = (Vector3[])args["path"];
			bool toPath = !args.Contains("movetopath") || (bool)args["movetopath"];
			if (toPath && pos != p[0]) { Vector3[] q = new Vector3[p.Length + 1]; q[0] = pos; p.CopyTo(q, 1); p = q; }
			path = ControlPoints(p);
			if (args.Contains("speed")) dist = PathLength(p);
		}
		else
		{
			from = pos;
			// Only a "position" entry is read, as a Vector3 or a Transform. iTween also accepts
			// separate "x", "y" and "z" entries, which this stub does not read.
			object target = args["position"];
			to = target is Transform ? (local ? ((Transform)target).localPosition : ((Transform)target).position) : (Vector3)target;
			dist = Vector3.Distance(from, to);
		}
		// Only moves get a distance, so "speed" on a scale or rotate gives a time of 0 and the
		// tween jumps straight to its end. iTween works out their time from the size of the scale
		// or angle change.
		if (args.Contains("speed")) time = dist / Convert.ToSingle(args["speed"]);
		running = true;
	}

	void Update()
	{
		if (args == null) return;
		// This always uses scaled game time. iTween's "ignoretimescale" entry is not read here.
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!begun) { begun = true; Begin(); }
		if (!running) return;
		float t = time <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / time);
		float e = t >= 1f ? 1f : Ease(ease, t);
		if (type == "scale") transform.localScale = from + (to - from) * e;
		else if (type == "rotate") { Vector3 r = from + (to - from) * e; if (local) transform.localEulerAngles = r; else transform.eulerAngles = r; }
		else pos = path != null ? Interp(path, e) : from + (to - from) * e;
		if (t < 1f) return;
		if (loop == LoopType.loop) elapsed = 0f;
		else { enabled = false; Destroy(this); }
		// Only "oncomplete" is sent. iTween's "onstart" and "onupdate" callbacks are ignored by
		// this stub.
		if (args["oncomplete"] is string)
		{
			GameObject target = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
			target.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}
}
