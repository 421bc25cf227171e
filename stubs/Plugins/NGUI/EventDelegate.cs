// Stand-in for NGUI's EventDelegate: a callback or a (target, method name) pair, as in inspector event lists.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public void Execute()
	{
		if (mCallback != null) { mCallback(); return; }
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null) { m.Invoke(target, null); return; }
			// A method whose parameters all have defaults is called with them, as an inspector entry with no arguments set.
			m = System.Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
				x => x.Name == methodName && System.Array.TrueForAll(x.GetParameters(), p => p.HasDefaultValue));
			if (m != null) { m.Invoke(target, System.Array.ConvertAll(m.GetParameters(), p => p.DefaultValue)); return; }
		}
		Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null) continue;
			if (d.oneShot) list.Remove(d);
			try { d.Execute(); }
			catch (System.Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
		}
	}

	/// <summary>
	/// Add returns nothing here, while NGUI's Add returns the added or already present
	/// EventDelegate.
	/// </summary>
	public static void Add(List<EventDelegate> list, Callback callback) { Add(list, new EventDelegate(callback)); }

	public static void Add(List<EventDelegate> list, Callback callback, bool oneShot) { Add(list, new EventDelegate(callback) { oneShot = oneShot }); }

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		foreach (EventDelegate d in list)
			if (d.mCallback == ev.mCallback && d.target == ev.target && d.methodName == ev.methodName) return;
		list.Add(ev);
	}
}
