// Stand-in for the Advanced C# Messenger (Unity wiki): a static table of typed listeners per message name.
using System;
using System.Collections.Generic;

public class ListenerException : Exception { public ListenerException(string msg) : base(msg) { } }
public class BroadcastException : Exception { public BroadcastException(string msg) : base(msg) { } }

public static class Messenger
{
	public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
	public static List<string> permanentMessages = new List<string>();

	public static void MarkAsPermanent(string eventType) { permanentMessages.Add(eventType); }

	/// <summary>
	/// Nothing in this stub calls Cleanup, so listeners stay until they are removed or this is
	/// called by hand; the wiki Messenger calls it from a helper object whenever a level loads.
	/// </summary>
	public static void Cleanup()
	{
		List<string> remove = new List<string>();
		foreach (string key in eventTable.Keys)
			if (!permanentMessages.Contains(key)) remove.Add(key);
		foreach (string key in remove) eventTable.Remove(key);
	}

	static void Adding(string eventType, Delegate listener)
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d)) eventTable.Add(eventType, null);
		else if (d != null && d.GetType() != listener.GetType())
			throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, listener.GetType().Name));
	}

	static void Removing(string eventType, Delegate listener)
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d))
			throw new ListenerException(string.Format("Attempting to remove listener for type \"{0}\" but Messenger doesn't know about this event type.", eventType));
		if (d == null)
			throw new ListenerException(string.Format("Attempting to remove listener with for event type \"{0}\" but current listener is null.", eventType));
		if (d.GetType() != listener.GetType())
			throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventType, d.GetType().Name, listener.GetType().Name));
	}

	static void Removed(string eventType)
	{
		if (eventTable[eventType] == null) eventTable.Remove(eventType);
	}

	static T Get<T>(string eventType) where T : Delegate
	{
		Delegate d;
		if (!eventTable.TryGetValue(eventType, out d)) return null;
		T callback = d as T;
		if (callback == null)
			throw new BroadcastException(string.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster.", eventType));
		return callback;
	}

	public static void AddListener(string eventType, Callback handler) { Adding(eventType, handler); eventTable[eventType] = (Callback)eventTable[eventType] + handler; }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Adding(eventType, handler); eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler; }
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Adding(eventType, handler); eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler; }
	public static void AddListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Adding(eventType, handler); eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] + handler; }

	public static void RemoveListener(string eventType, Callback handler) { Removing(eventType, handler); eventTable[eventType] = (Callback)eventTable[eventType] - handler; Removed(eventType); }
	public static void RemoveListener<T>(string eventType, Callback<T> handler) { Removing(eventType, handler); eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler; Removed(eventType); }
	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Removing(eventType, handler); eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler; Removed(eventType); }
	public static void RemoveListener<T, U, V>(string eventType, Callback<T, U, V> handler) { Removing(eventType, handler); eventTable[eventType] = (Callback<T, U, V>)eventTable[eventType] - handler; Removed(eventType); }

	public static void Broadcast(string eventType) { Callback c = Get<Callback>(eventType); if (c != null) c(); }
	public static void Broadcast<T>(string eventType, T arg1) { Callback<T> c = Get<Callback<T>>(eventType); if (c != null) c(arg1); }
	public static void Broadcast<T, U>(string eventType, T arg1, U arg2) { Callback<T, U> c = Get<Callback<T, U>>(eventType); if (c != null) c(arg1, arg2); }
	public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3) { Callback<T, U, V> c = Get<Callback<T, U, V>>(eventType); if (c != null) c(arg1, arg2, arg3); }
}
