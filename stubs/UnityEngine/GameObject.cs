// Stand-in for UnityEngine.GameObject, Component, Behaviour and SendMessageOptions: components, activation, find, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf0 = true, world, keep;
		/// <summary>
		/// Any string can be set here, unlike Unity, which throws for a tag that is not defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool live)
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			if (live) { world = true; Engine.roots.Add(this); }
		}

		internal Component Attach(Component c) { c.go = this; components.Add(c); return c; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelf0; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!activeSelf0 || destroyed) return false;
				Transform p = transform.parentT;
				return (object)p == null ? world : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelf0 == value) return;
			activeSelf0 = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			Engine.Refresh(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(false, true); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			if (!activeSelf0) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform ch in transform.children)
				if (ch.gameObject.activeSelf0 && (c = ch.gameObject.GetComponentInChildren(type)) != null) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return Collect<T>(false, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(includeInactive, false); }

		T[] Collect<T>(bool inactive, bool selfOnly)
		{
			List<T> list = new List<T>();
			Gather(list, inactive, selfOnly);
			return list.ToArray();
		}
		void Gather<T>(List<T> list, bool inactive, bool selfOnly)
		{
			if (!inactive && !activeSelf0 && !selfOnly) return;
			foreach (Component c in components) if (c is T && !c.destroyed) list.Add((T)(object)c);
			if (!selfOnly) foreach (Transform ch in transform.children) ch.gameObject.Gather(list, inactive, false);
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			name = name.TrimStart('/');
			foreach (GameObject r in Engine.roots.ToArray())
			{
				if (!r.activeSelf0 || r.destroyed) continue;
				if (r.name == name) return r;
				Transform t = name.Contains("/") ? (name.StartsWith(r.name + "/") ? r.transform.Find(name.Substring(r.name.Length + 1)) : null) : Search(r.transform, name);
				// A path without a leading '/' may start below a root, as the engine's Find allows.
				int cut = name.IndexOf('/');
				Transform top = t == null && !rooted && cut > 0 ? Search(r.transform, name.Substring(0, cut)) : null;
				if (top != null) t = top.Find(name.Substring(cut + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		static Transform Search(Transform t, string name)
		{
			foreach (Transform ch in t.children)
			{
				if (!ch.gameObject.activeSelf0) continue;
				if (ch.name == name) return ch;
				Transform f = Search(ch, name);
				if (f != null) return f;
			}
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) got |= Engine.Send(c, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeSelf0) return;
			// The options argument is not applied, so a missing receiver is never reported, unlike
			// Unity with RequireReceiver, which logs an error.
			SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform ch in transform.children.ToArray()) ch.gameObject.BroadcastMessage(methodName, value, options);
		}
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			// The options argument is ignored here, so no error comes when nothing on the way up
			// receives the message, unlike Unity with RequireReceiver.
			for (Transform t = transform; t != null; t = t.parentT) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledSelf = true;
		public bool enabled
		{
			get { return enabledSelf; }
			set { if (enabledSelf == value) return; enabledSelf = value; if (go != null) Engine.Refresh(go, false); }
		}
	}
}
