// Stand-in for UnityEngine.Resources and TextAsset: views as templates, text files as TextAssets, blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; private set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
		internal TextAsset(string name, string text) { this.name = name; this.text = text; }
	}

	public static class Resources
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o) return o;
			string file = Path.Combine(EngineHost.Root, "Resources", path);
			string shortName = Path.GetFileName(path);
			bool view = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (view && File.Exists(file + ".json"))
			{
				GameObject g = ViewLoader.BuildFile(file + ".json", false);
				g.name = shortName;
				o = typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : g;
			}
			else if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string f = File.Exists(file + ".txt") ? file + ".txt" : File.Exists(file + ".json") ? file + ".json" : null;
				if (f != null) o = new TextAsset(shortName, File.ReadAllText(f));
			}
			else if (!view && !type.IsAbstract)
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.name = shortName;
			}
			if (o != null) cache[key] = o;
			return o;
		}

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}
}
