/*
 * Builds absolute paths for the game's local storage files, all placed directly in
 * Application.persistentDataPath. A short prefix before the key tells each kind of file apart.
 * Game asset bundles and game data also append the game id and version, and misc config keys are
 * transformed first. getDir returns the bare folder with a trailing slash.
 */
using UnityEngine;

public static class LocalStorageFileNames {
	public const string CACHE_META = "cache_meta";
	public const string CACHE_PREFIX = "cache_";
	public const string CONF_PREFIX = "conf_";
	public const string GAME_ASSETBUNDLE_PREFIX = "gab_";
	public const string GAME_DATA_PREFIX = "gd_";
	public const string MISC_CONF_S_PREFIX = "mcs_";
	public const string MISC_CONF_I_PREFIX = "mci_";
	public const string LOG_PREFIX = "lg_";
	
	public static string getCacheFileFullName(string key) {
		return Application.persistentDataPath + '/' + CACHE_PREFIX + key;
	}
	public static string getConfFileFullName(string key) {
		return Application.persistentDataPath + '/' + CONF_PREFIX + key;
	}
	/// <summary>
	/// The game id and version follow the prefix, joined by an underscore: id abc, version 3 gives
	/// persistentDataPath + "/gab_abc_3".
	/// </summary>
	public static string getGameAssetBundleFullName(string gameId, int ver) {
		return Application.persistentDataPath + '/' + GAME_ASSETBUNDLE_PREFIX + gameId + '_' + ver.ToString();
	}
	public static string getGameDataFullName(string gameId, int ver) {
		return Application.persistentDataPath + '/' + GAME_DATA_PREFIX + gameId + '_' + ver.ToString();
	}

	/// <summary>
	/// Misc config keys pass through Utilities.Encrypt, which is Base64 of the UTF-8 bytes, before
	/// they become part of a file name.
	/// </summary>
	private static string encryptFileName(string plain) {
		return Utilities.Encrypt(plain);
	}

	public static string getMiscConfIntFullName(string key) {
		return Application.persistentDataPath + '/' + MISC_CONF_I_PREFIX + LocalStorageFileNames.encryptFileName(key);
	}

	public static string getMiscConfStringFullName(string key) {
		return Application.persistentDataPath + '/' + MISC_CONF_S_PREFIX + LocalStorageFileNames.encryptFileName(key);
	}
	
	public static string getDir() {
		return Application.persistentDataPath + '/';
	}

	public static string getLogFullName(string key) {
		return Application.persistentDataPath + '/' + LOG_PREFIX + key;
	}
	
}
