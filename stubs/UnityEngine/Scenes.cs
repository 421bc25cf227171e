// Stand-in for the engine's level loading, UnityEngine.SceneManagement.SceneManager and AssetBundle: scenes from Scenes/<name>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Scenes
	{
		internal static string current = "";
		internal static HashSet<string> bundled = new HashSet<string>();
		static AsyncOperation op;

		internal static AsyncOperation Request(string name)
		{
			Engine.pendingScene = name;
			return op = new AsyncOperation();
		}

		internal static void LoadNow()
		{
			string name = Engine.pendingScene;
			Engine.pendingScene = null;
			AsyncOperation done = op;
			op = null;
			string file = Path.Combine(EngineHost.Root, "Scenes", name + ".json");
			using (JsonDocument doc = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file)) : null)
			{
				JsonElement b;
				if (doc == null || doc.RootElement.TryGetProperty("bundle", out b) && b.GetBoolean() && !bundled.Contains(name))
				{
					Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
					return;
				}
				foreach (GameObject r in Engine.roots.ToArray()) if (!r.keep) Engine.DestroyNow(r);
				current = name;
				List<GameObject> built = new List<GameObject>();
				foreach (JsonElement v in doc.RootElement.GetProperty("roots").EnumerateArray()) built.Add(ViewLoader.Build(v, false));
				foreach (GameObject g in built) { g.world = true; Engine.roots.Add(g); }
				foreach (GameObject g in built) Engine.Refresh(g);
			}
			if (done != null) done.done = true;
		}
	}

	public class AssetBundle : Object
	{
		string[] scenes = new string[0];
		/// <summary>
		/// The bytes are read as UTF-8 JSON holding a scenes array of names, unlike Unity, which
		/// expects built bundle data.
		/// </summary>
		static AssetBundle LoadFromMemory(byte[] binary)
		{
			AssetBundle a = new AssetBundle();
			using (JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(binary)))
			{
				List<string> names = new List<string>();
				foreach (JsonElement s in doc.RootElement.GetProperty("scenes").EnumerateArray()) names.Add(s.GetString());
				a.scenes = names.ToArray();
			}
			Scenes.bundled.UnionWith(a.scenes);
			return a;
		}
		/// <summary>
		/// The bundle loads at once and the returned request is already done, unlike Unity, which
		/// loads over later frames.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest();
			try { r.assetBundle = LoadFromMemory(binary); }
			catch (Exception e) { Debug.LogError("AssetBundle: " + e.Message); }
			r.done = true;
			return r;
		}
		/// <summary>
		/// The argument is ignored here.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { Scenes.bundled.ExceptWith(scenes); destroyed = true; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Scenes.Request(sceneName); }
	}
}
