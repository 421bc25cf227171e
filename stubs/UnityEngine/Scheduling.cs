// Stand-in for UnityEngine.Time and the engine's frame loop: lifecycle messages, coroutines, Invoke, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		/// <summary>
		/// This is fixed at 0.02 here. In Unity it is a settable property with that default.
		/// </summary>
		internal const float fixedDeltaTime = 0.02f;
		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			time += deltaTime;
			// This advances only by each frame's dt, so it stays the same within a frame. Unity's
			// value follows the real clock on every read.
			realtimeSinceStartup += dt;
		}
	}

	internal class Invocation
	{
		internal MonoBehaviour owner;
		internal string method;
		internal float at, rate;
	}

	internal static class Engine
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		internal static string pendingScene;
		static float fixedTime;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Method(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length <= 1 && !c.ContainsGenericParameters) { m = c; break; }
			return methods[key] = m;
		}

		internal static object Invoke(object target, string name, object value, bool require)
		{
			MethodInfo m = Method(target.GetType(), name);
			if (m == null) { if (require) Debug.LogError("Method " + name + " not found on " + target.GetType().Name); return null; }
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		internal static bool Send(Component c, string name, object value)
		{
			if (Method(c.GetType(), name) == null) return false;
			IEnumerator e = Invoke(c, name, value, false) as IEnumerator;
			if (e != null) StartRoutine((MonoBehaviour)c, e, name);
			return true;
		}

		internal static void Refresh(GameObject g) { Refresh(g, true); }
		internal static void Refresh(GameObject g, bool deep)
		{
			foreach (Component c in g.components.ToArray())
			{
				// As the engine does by default, an Animator whose object goes inactive starts again from its defaults.
				if (c is Animator && !g.activeInHierarchy) ((Animator)c).Rebind();
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (g.activeInHierarchy)
				{
					if (!mb.awoken) { mb.awoken = true; behaviours.Add(mb); Send(mb, "Awake", null); }
					if (mb.enabledSelf && !mb.on && !mb.destroyed && g.activeInHierarchy) { mb.on = true; Send(mb, "OnEnable", null); }
					else if (!mb.enabledSelf && mb.on) { mb.on = false; Send(mb, "OnDisable", null); }
				}
				else
				{
					if (mb.on) { mb.on = false; Send(mb, "OnDisable", null); }
					StopRoutines(mb, null, null);
				}
			}
			if (deep) foreach (Transform ch in g.transform.children.ToArray()) Refresh(ch.gameObject, true);
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e, string name)
		{
			if (e == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = mb, first = e, method = name };
			c.stack.Push(e);
			routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0)
				{
					c.done = true;
					foreach (Coroutine w in routines.ToArray()) if (w.wait == c && !w.done) Step(w);
					return;
				}
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				c.wait = y;
				c.frame = Time.frameCount;
				if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		internal static void StopRoutines(MonoBehaviour mb, object which, string name)
		{
			foreach (Coroutine c in routines)
				if (c.owner == (object)mb && (which == null && name == null || c == which || c.first == which || name != null && c.method == name)) c.done = true;
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done) continue;
				object w = c.wait;
				bool ready;
				// Any other yielded value, WaitForFixedUpdate included, resumes on the next frame
				// after Update. Unity resumes WaitForFixedUpdate after the fixed step.
				if (endOfFrame || w is WaitForEndOfFrame) ready = endOfFrame && w is WaitForEndOfFrame;
				else if (c.frame >= Time.frameCount) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.until;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else if (w is WWW) ready = ((WWW)w).isDone;
				else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else ready = true;
				if (ready) Step(c);
			}
			routines.RemoveAll(c => c.done);
		}

		// Animation events waiting for their time: (animation component, event, time due).
		static List<(Behaviour, AnimationEvent, float)> cues = new List<(Behaviour, AnimationEvent, float)>();

		internal static void Cue(Behaviour anim, AnimationClip clip)
		{
			cues.RemoveAll(c => c.Item1 == (object)anim);
			if (clip != null) foreach (AnimationEvent e in clip.events) cues.Add((anim, e, Time.time + e.time));
		}

		static void RunCues()
		{
			foreach (var c in cues.ToArray())
			{
				if (c.Item1.destroyed) { cues.Remove(c); continue; }
				Animator a = c.Item1 as Animator;
				if (Time.time < c.Item3 || a != null && a.speed == 0f) continue;
				cues.Remove(c);
				c.Item1.gameObject.SendMessage(c.Item2.functionName, null, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
		{
			invokes.Add(new Invocation { owner = mb, method = name, at = Time.time + time, rate = rate });
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.time < i.at || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.rate < 0f) invokes.Remove(i); else i.at += Math.Max(i.rate, 0.0001f);
				Invoke(i.owner, i.method, null, true);
			}
		}

		static void Each(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.on && mb.started && !mb.destroyed) Invoke(mb, name, null, false);
		}

		internal static void Frame(float dt)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			// During these FixedUpdate calls, Time.deltaTime and Time.time keep their frame
			// values. Inside FixedUpdate, Unity gives fixedDeltaTime and the fixed-step time
			// instead.
			for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) Each("FixedUpdate");
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Send(mb, "Start", null); }
			Each("Update");
			Resume(false);
			RunInvokes();
			RunCues();
			Each("LateUpdate");
			// OnGUI is called once a frame here, with no GUI event. Unity may call it several
			// times per frame, once per GUI event.
			Each("OnGUI");
			Resume(true);
			foreach (KeyValuePair<Object, float> d in doomed.ToArray())
				if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
			if (pendingScene != null) Scenes.LoadNow();
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			doomed.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.MinValue));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject g = obj as GameObject;
			if (g != null)
			{
				Transform t = g.transform;
				if ((object)t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(g);
				Kill(g);
				return;
			}
			Component c = obj as Component;
			if (c == null) { obj.destroyed = true; return; }
			// Destroying a Transform is ignored silently here, where Unity refuses with an error
			// message.
			if (c is Transform) return;
			KillComponent(c);
			c.go.components.Remove(c);
		}

		static void Kill(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) KillComponent(c);
			foreach (Transform ch in g.transform.children.ToArray()) Kill(ch.gameObject);
			g.destroyed = true;
		}

		static void KillComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.destroyed)
			{
				if (mb.on) { mb.on = false; Send(mb, "OnDisable", null); }
				if (mb.awoken) Send(mb, "OnDestroy", null);
				StopRoutines(mb, null, null);
				invokes.RemoveAll(i => i.owner == (object)mb);
			}
			c.destroyed = true;
		}
	}
}
