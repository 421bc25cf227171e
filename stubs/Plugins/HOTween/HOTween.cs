// Stand-in for HOTween 1 (Holoville.HOTween): tweens of named public fields/properties, stepped each frame by a hidden kept GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only these four ease types exist in this stub; HOTween itself has many more, such as the
	/// Elastic, Bounce and InOut families.
	/// </summary>
	public enum EaseType { Linear, EaseInSine, EaseOutQuad, EaseOutBack }

	public class TweenEvent
	{
		public object[] parms;
		internal TweenEvent(object[] parms) { this.parms = parms; }
	}

	public class TweenParms
	{
		internal List<object[]> props = new List<object[]>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float delay;
		internal bool speedBased;
		internal TweenDelegate.TweenCallback onUpdate, onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteW;
		internal object[] onCompleteParms;

		public TweenParms Prop(string name, object endValue) { return Prop(name, endValue, false); }
		public TweenParms Prop(string name, object endValue, bool isRelative) { props.Add(new object[] { name, endValue, isRelative }); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms Delay(float seconds) { delay = seconds; return this; }
		public TweenParms SpeedBased() { speedBased = true; return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback f) { onUpdate = f; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback f) { onComplete = f; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms f, params object[] p) { onCompleteW = f; onCompleteParms = p; return this; }
	}

	public class SequenceParms { }

	public abstract class ABSTweenComponent
	{
		internal bool paused, complete;
		public bool isComplete { get { return complete; } }
		public void Play() { paused = false; HOTween.Add(this); }
		public void Complete() { if (!complete) Step(float.MaxValue); HOTween.tweens.Remove(this); }
		internal abstract bool Step(float dt);
		internal virtual bool Has(object target) { return false; }
	}

	public class Tweener : ABSTweenComponent
	{
		internal object target;
		float duration, elapsed;
		internal float overflow;
		TweenParms p;
		MemberInfo[] members;
		object[] from, to;

		internal Tweener(object target, float duration, TweenParms p) { this.target = target; this.duration = duration; this.p = p; }

		internal override bool Has(object t) { return target == t; }

		Type TypeOf(MemberInfo m) { return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType; }
		object Get(MemberInfo m) { return m is FieldInfo ? ((FieldInfo)m).GetValue(target) : ((PropertyInfo)m).GetValue(target, null); }
		void Set(MemberInfo m, object v) { if (m is FieldInfo) ((FieldInfo)m).SetValue(target, v); else ((PropertyInfo)m).SetValue(target, v, null); }

		void Startup()
		{
			int n = p.props.Count;
			members = new MemberInfo[n]; from = new object[n]; to = new object[n];
			for (int i = 0; i < n; i++)
			{
				string name = (string)p.props[i][0];
				object end = p.props[i][1];
				bool rel = (bool)p.props[i][2];
				Type tt = target.GetType();
				MemberInfo m = (MemberInfo)tt.GetProperty(name, BindingFlags.Public | BindingFlags.Instance) ?? tt.GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if (m == null) { Debug.LogWarning("HOTween: no property or field " + name + " on " + tt.Name); continue; }
				members[i] = m;
				Type type = TypeOf(m);
				object start = Get(m);
				if (type == typeof(Quaternion))
				{
					start = ((Quaternion)start).eulerAngles;
					if (end is Quaternion) end = ((Quaternion)end).eulerAngles;
				}
				if (start is Vector3) { from[i] = start; to[i] = rel ? (Vector3)start + (Vector3)end : (Vector3)end; }
				else { double s = Convert.ToDouble(start), e = Convert.ToDouble(end); from[i] = s; to[i] = rel ? s + e : e; }
			}
			if (p.speedBased && n > 0 && members[0] != null)
			{
				float dist = from[0] is Vector3 ? Vector3.Distance((Vector3)from[0], (Vector3)to[0]) : (float)Math.Abs((double)to[0] - (double)from[0]);
				duration = duration > 0 ? dist / duration : 0;
			}
		}

		static float Ease(EaseType e, float t)
		{
			switch (e)
			{
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case EaseType.EaseOutQuad: return 1f - (1f - t) * (1f - t);
				case EaseType.EaseOutBack: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
				default: return t;
			}
		}

		internal override bool Step(float dt)
		{
			if (complete) return true;
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null) { complete = true; overflow = 0; return true; }
			elapsed += dt;
			if (elapsed < p.delay) return false;
			if (members == null) Startup();
			float t = duration <= 0 ? 1f : Math.Min(1f, (elapsed - p.delay) / duration);
			float e = t >= 1f ? 1f : Ease(p.ease, t);
			for (int i = 0; i < members.Length; i++)
			{
				if (members[i] == null) continue;
				Type type = TypeOf(members[i]);
				object v;
				if (from[i] is Vector3)
				{
					Vector3 a = (Vector3)from[i], b = (Vector3)to[i], c = a + (b - a) * e;
					v = type == typeof(Quaternion) ? (object)Quaternion.Euler(c) : c;
				}
				else
				{
					double a = (double)from[i], c = a + ((double)to[i] - a) * e;
					v = Convert.ChangeType(type == typeof(int) || type == typeof(long) ? Math.Round(c) : c, type);
				}
				Set(members[i], v);
			}
			if (p.onUpdate != null) p.onUpdate();
			if (t < 1f) return false;
			complete = true;
			overflow = elapsed - p.delay - duration;
			if (p.onComplete != null) p.onComplete();
			if (p.onCompleteW != null) p.onCompleteW(new TweenEvent(p.onCompleteParms));
			return true;
		}
	}

	public class Sequence : ABSTweenComponent
	{
		List<Tweener> items = new List<Tweener>();
		int index;

		/// <summary>
		/// The parameters are ignored in this stub, whereas HOTween takes loop counts, callbacks
		/// and other settings from SequenceParms.
		/// </summary>
		public Sequence(SequenceParms p) { }

		public void Append(Tweener t) { HOTween.tweens.Remove(t); items.Add(t); }

		internal override bool Has(object target) { return items.Exists(t => t.target == target); }

		internal override bool Step(float dt)
		{
			while (index < items.Count && items[index].Step(dt)) { dt = Math.Max(0f, items[index].overflow); index++; }
			complete = index >= items.Count;
			return complete;
		}
	}

	public static class HOTween
	{
		internal static List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		static Driver driver;

		class Driver : MonoBehaviour
		{
			void Update() { HOTween.Update(Time.deltaTime); }
		}

		internal static void Add(ABSTweenComponent t)
		{
			if (driver == null)
			{
				GameObject go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<Driver>();
			}
			if (!t.complete && !tweens.Contains(t)) tweens.Add(t);
		}

		static void Update(float dt)
		{
			foreach (ABSTweenComponent t in tweens.ToArray())
				if (!t.paused && tweens.Contains(t) && t.Step(dt)) tweens.Remove(t);
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener t = new Tweener(target, duration, parms);
			Add(t);
			return t;
		}

		public static void Pause(object target) { foreach (ABSTweenComponent t in tweens) if (t.Has(target)) t.paused = true; }

		public static void Play(object target) { foreach (ABSTweenComponent t in tweens) if (t.Has(target)) t.paused = false; }
	}
}

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}

namespace Holoville.HOTween.Plugins
{
	// The callers import this namespace without using a name from it.
	internal static class PluginsNamespace { }
}
