// Stand-in for UnityEngine.PlayerPrefs: a JSON file in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> map;
		static string loadedFrom;

		static string File_ { get { return Path.Combine(EngineHost.DataPath, "prefs.json"); } }
		static Dictionary<string, JsonElement> Map
		{
			get
			{
				string file = File_;
				if (map == null || loadedFrom != file)
				{
					loadedFrom = file;
					map = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, JsonElement>();
				}
				return map;
			}
		}

		/// <summary>
		/// Every set writes the file to disk at once, and so do DeleteKey and DeleteAll. Unity
		/// keeps changes in memory until Save is called or the application quits.
		/// </summary>
		static void Put(string key, object value) { Map[key] = JsonSerializer.SerializeToElement(value); Save(); }
		public static void SetInt(string key, int value) { Put(key, value); }
		public static void SetFloat(string key, float value) { Put(key, value); }
		public static void SetString(string key, string value) { Put(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { JsonElement e; return Map.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { JsonElement e; return Map.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { JsonElement e; return Map.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
		public static bool HasKey(string key) { return Map.ContainsKey(key); }
		public static void DeleteKey(string key) { Map.Remove(key); Save(); }
		public static void DeleteAll() { Map.Clear(); Save(); }
		public static void Save()
		{
			File.WriteAllText(File_, JsonSerializer.Serialize(Map));
		}
	}
}
