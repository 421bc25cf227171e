// Stand-in for UnityEngine.Resources and TextAsset: views as templates, text files as TextAssets, blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }
		internal TextAsset(string name, string text) { this.name = name; this.text = text; }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			bool view = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			string key = (view ? "view" : type.Name) + ":" + path;
			string file = Path.Combine(EngineHost.Root, "Resources", path);
			Object o;
			if (!cache.TryGetValue(key, out o) || !o)
			{
				o = null;
				if (view && File.Exists(file + ".json")) o = ViewLoader.BuildFile(file + ".json", false);
				else if (!view && !type.IsAbstract && type != typeof(TextAsset))
					o = (Object)Activator.CreateInstance(type, true);
				if (o != null) { o.name = Path.GetFileName(path); cache[key] = o; }
			}
			if (o != null && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
			if (o == null && (type == typeof(TextAsset) || type == typeof(Object)))
			{
				string f = File.Exists(file + ".txt") ? file + ".txt" : File.Exists(file + ".json") ? file + ".json" : null;
				if (f != null) o = new TextAsset(Path.GetFileName(path), File.ReadAllText(f));
			}
			return o;
		}

		/// <summary>
		/// This does nothing here, unlike Unity, which frees the asset. UnloadUnusedAssets below
		/// likewise frees nothing and returns an operation that is already done.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}
}
