/*
 * Stores each entry as a whole file whose path LocalStorageFileNames builds for its kind: conf
 * strings, misc ints and strings, caches, per-version game data and asset bundles, and line logs.
 * Writes create the directory first and turn any exception into an error log and a false result.
 * Reads return null when the file is absent. Logs are rewritten whole on every append or pop, so
 * each of those costs a full read and write of the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The client's persistent store: one file per entry under Application.persistentDataPath, named by LocalStorageFileNames.
public static class LocalStorageHelper
{
	static bool Write(string path, byte[] data)
	{
		try {
			// Creating LocalStorageFileNames.getDir() before every write lets the first write on a
			// fresh install succeed, and the call does nothing when the directory already exists.
			Directory.CreateDirectory(LocalStorageFileNames.getDir());
			File.WriteAllBytes(path, data);
			return true;
		} catch (Exception ex) {
			Debug.LogError("write " + path + " failed: " + ex.Message);
			return false;
		}
	}

	static byte[] Read(string path)
	{
		// A missing file gives null instead of an exception, but other IO errors still throw here,
		// unlike Write.
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	static bool WriteText(string path, string text)
	{
		return Write(path, System.Text.Encoding.UTF8.GetBytes(text));
	}

	static string ReadText(string path)
	{
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	public static string GetConf(string key) { return ReadText(LocalStorageFileNames.getConfFileFullName(key)); }
	public static bool UpdateConf(string key, string value) { return WriteText(LocalStorageFileNames.getConfFileFullName(key), value); }
	public static void UpdateConfToFile(string key, string value) { UpdateConf(key, value); }
	/// <summary>
	/// File.Delete does nothing when the file is absent but throws when its directory is missing.
	/// </summary>
	public static void PurgeConf(string key) { File.Delete(LocalStorageFileNames.getConfFileFullName(key)); }

	public static int? GetMiscIntConf(string key)
	{
		int v;
		string s = ReadText(LocalStorageFileNames.getMiscConfIntFullName(key));
		// An absent file and text that is not an integer both give null, so "12" gives 12 and
		// "abc" gives null.
		return s != null && int.TryParse(s, out v) ? v : (int?)null;
	}
	public static void UpdateMiscIntConf(string key, int value) { WriteText(LocalStorageFileNames.getMiscConfIntFullName(key), value.ToString()); }
	public static string GetMiscStringConf(string key) { return ReadText(LocalStorageFileNames.getMiscConfStringFullName(key)); }
	public static void UpdateMiscStringConf(string key, string value) { WriteText(LocalStorageFileNames.getMiscConfStringFullName(key), value); }
	public static void ClearMiscStringConf(string key) { File.Delete(LocalStorageFileNames.getMiscConfStringFullName(key)); }

	public static byte[] GetCache(string key) { return Read(LocalStorageFileNames.getCacheFileFullName(key)); }
	public static bool UpdateCache(string key, byte[] data) { return Write(LocalStorageFileNames.getCacheFileFullName(key), data); }

	public static byte[] GetGameData(string gameId, int ver) { return Read(LocalStorageFileNames.getGameDataFullName(gameId, ver)); }
	public static bool GameDataFileExist(string gameId, int ver) { return File.Exists(LocalStorageFileNames.getGameDataFullName(gameId, ver)); }
	public static void UpdateGameData(string gameId, int ver, byte[] data) { Write(LocalStorageFileNames.getGameDataFullName(gameId, ver), data); }

	public static byte[] GetGameAssetBundle(string gameId, int ver) { return Read(LocalStorageFileNames.getGameAssetBundleFullName(gameId, ver)); }
	public static bool GameAssetBundleFileExist(string gameId, int ver) { return File.Exists(LocalStorageFileNames.getGameAssetBundleFullName(gameId, ver)); }
	public static void UpdateGameAssetBundle(string gameId, int ver, byte[] data) { Write(LocalStorageFileNames.getGameAssetBundleFullName(gameId, ver), data); }
	public static void DeleteGameAssetBundle(string gameId, int ver) { File.Delete(LocalStorageFileNames.getGameAssetBundleFullName(gameId, ver)); }

	// A log is a file of lines, oldest first.
	public static List<string> readLog(string key)
	{
		string s = ReadText(LocalStorageFileNames.getLogFullName(key));
		List<string> lines = new List<string>();
		// Empty pieces are dropped, including the one after the trailing newline, so "a\nb\n"
		// gives [a, b] and a missing file gives an empty list.
		if (s != null)
			foreach (string line in s.Split('\n'))
				if (line.Length > 0) lines.Add(line);
		return lines;
	}

	public static bool appendLog(string key, string line)
	{
		List<string> lines = readLog(key);
		lines.Add(line);
		// Rewrites the whole file with a trailing newline, and the result is Write's success flag.
		return WriteText(LocalStorageFileNames.getLogFullName(key), string.Join("\n", lines.ToArray()) + "\n");
	}

	/// <summary>
	/// Replaces the whole log with this single line.
	/// </summary>
	public static void overrideLog(string key, string line) { WriteText(LocalStorageFileNames.getLogFullName(key), line + "\n"); }

	public static void popLog(string key)
	{
		List<string> lines = readLog(key);
		if (lines.Count == 0) return;
		lines.RemoveAt(0);
		// Removes the oldest line, and emptying the log leaves an empty file in place instead of
		// deleting it.
		WriteText(LocalStorageFileNames.getLogFullName(key), lines.Count > 0 ? string.Join("\n", lines.ToArray()) + "\n" : "");
	}

	public static void purgeLog(string key) { File.Delete(LocalStorageFileNames.getLogFullName(key)); }
}
