/*
 * Gathers stateless helpers used across the game: UIRoot and UILabel lookups, per-frame key
 * filters, effect spawning under a parent, lenient parsing of JSON-style dictionaries, MD5 and
 * Base64 string conversion, Android activity calls, byte-buffer unpacking and month arithmetic.
 * The class holds no mutable fields. getRandSeqNo and getGuestName read values from
 * LocalStorageHelper and write them back, so those values survive restarts. The effect methods
 * share one convention: the spawned instance is a child named "Aperture", so a later call with
 * only set to true finds and reactivates it instead of creating another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
public static class Utilities {



	/// <summary>
	/// Exclusive upper bound for getRandSeqNo; the numbers run from 0 to 99999 and then wrap back
	/// to 0.
	/// </summary>
	static private readonly int MAX_SEQ_NO = 100000;

	/// <summary>
	/// Configuration key under which getRandSeqNo stores the last issued number between runs.
	/// </summary>
	static private readonly string RANDOM_SEED_KEY = "rs";

	/// <summary>
	/// Returns the transform of the first active UIRoot that Unity finds in the loaded scenes, or
	/// null when there is none.
	/// </summary>
	public static Transform GetUIRootTransform ()
	{
		UIRoot uiRootComp = Transform.FindObjectOfType<UIRoot> ();
		if (uiRootComp != null) {
			return uiRootComp.transform;
		} else {
			return null;	
		}
	}

	/// <summary>
	/// Unpacks a 0xRRGGBBAA value with one byte per channel, scaled to 0..1. Example: 0xFF8000FF
	/// gives r 1, g 128/255 ≈ 0.502, b 0, a 1. The red channel needs no mask because shifting a
	/// uint right by 24 leaves only the top byte.
	/// </summary>
	public static Color Int2Color (uint color)
	{
		Color c = new Color ();
		c.r = (float)((color >> 24)) / 0xff;
		c.g = (float)((color >> 16) & 0xff) / 0xff;
		c.b = (float)((color >> 8) & 0xff) / 0xff;
		c.a = (float)((color >> 0) & 0xff) / 0xff;
		return c;
	}

	/// <summary>
	/// Converts each element through its string form, so boxed ints, longs and numeric strings all
	/// work. Text that is not an integer or is out of int range makes int.Parse throw, and a null
	/// element throws on ToString.
	/// </summary>
	public static List<int> parseIntList (List<object> objectList)
	{
		List<int> intList = new List<int> ();
		for (int i = 0; i < objectList.Count; i++) {
			intList.Add (int.Parse (objectList [i].ToString ()));
		}
		return intList;
	}

	/// <summary>
	/// Works like parseIntList but parses into long, so values beyond the int range are accepted.
	/// </summary>
	public static List<long> parseInt64List (List<object> objectList)
	{
		List<long> longList = new List<long> ();
		for (int i = 0; i < objectList.Count; i++) {
			longList.Add (long.Parse (objectList [i].ToString ()));
		}
		return longList;
	}

	/// <summary>
	/// Returns false if any listed digit, letter, function, lock, modifier or system key went down
	/// this frame, or the left mouse button was pressed; otherwise returns true. GetKeyDown is true
	/// only in the frame the key went down, so this must be polled every frame to catch a press.
	/// </summary>
	public static bool checkExcludeKeyCode ()
	{
		if (Input.GetKeyDown (KeyCode.Menu) ||
		    Input.GetKeyDown (KeyCode.Alpha0) ||
		    Input.GetKeyDown (KeyCode.Alpha1) ||
		    Input.GetKeyDown (KeyCode.Alpha2) ||
		    Input.GetKeyDown (KeyCode.Alpha3) ||
		    Input.GetKeyDown (KeyCode.Alpha4) ||
		    Input.GetKeyDown (KeyCode.Alpha5) ||
		    Input.GetKeyDown (KeyCode.Alpha6) ||
		    Input.GetKeyDown (KeyCode.Alpha7) ||
		    Input.GetKeyDown (KeyCode.Alpha8) ||
		    Input.GetKeyDown (KeyCode.Alpha9) ||
		    Input.GetKeyDown (KeyCode.A) ||
		    Input.GetKeyDown (KeyCode.B) ||
		    Input.GetKeyDown (KeyCode.C) ||
		    Input.GetKeyDown (KeyCode.D) ||
		    Input.GetKeyDown (KeyCode.E) ||
		    Input.GetKeyDown (KeyCode.F) ||
		    Input.GetKeyDown (KeyCode.G) ||
		    Input.GetKeyDown (KeyCode.H) ||
		    Input.GetKeyDown (KeyCode.I) ||
		    Input.GetKeyDown (KeyCode.J) ||
		    Input.GetKeyDown (KeyCode.K) ||
		    Input.GetKeyDown (KeyCode.L) ||
		    Input.GetKeyDown (KeyCode.M) ||
		    Input.GetKeyDown (KeyCode.N) ||
		    Input.GetKeyDown (KeyCode.O) ||
		    Input.GetKeyDown (KeyCode.P) ||
		    Input.GetKeyDown (KeyCode.Q) ||
		    Input.GetKeyDown (KeyCode.R) ||
		    Input.GetKeyDown (KeyCode.S) ||
		    Input.GetKeyDown (KeyCode.T) ||
		    Input.GetKeyDown (KeyCode.U) ||
		    Input.GetKeyDown (KeyCode.V) ||
		    Input.GetKeyDown (KeyCode.W) ||
		    Input.GetKeyDown (KeyCode.X) ||
		    Input.GetKeyDown (KeyCode.Y) ||
		    Input.GetKeyDown (KeyCode.Z) ||
		    Input.GetKeyDown (KeyCode.F1) ||
		    Input.GetKeyDown (KeyCode.F2) ||
		    Input.GetKeyDown (KeyCode.F3) ||
		    Input.GetKeyDown (KeyCode.F4) ||
		    Input.GetKeyDown (KeyCode.F5) ||
		    Input.GetKeyDown (KeyCode.F6) ||
		    Input.GetKeyDown (KeyCode.F7) ||
		    Input.GetKeyDown (KeyCode.F8) ||
		    Input.GetKeyDown (KeyCode.F9) ||
		    Input.GetKeyDown (KeyCode.F10) ||
		    Input.GetKeyDown (KeyCode.F11) ||
		    Input.GetKeyDown (KeyCode.F12) ||
		    Input.GetKeyDown (KeyCode.Numlock) ||
		    Input.GetKeyDown (KeyCode.CapsLock) ||
		    Input.GetKeyDown (KeyCode.ScrollLock) ||
		    Input.GetKeyDown (KeyCode.RightShift) ||
		    Input.GetKeyDown (KeyCode.LeftShift) ||
		    Input.GetKeyDown (KeyCode.RightControl) ||
		    Input.GetKeyDown (KeyCode.LeftControl) ||
		    Input.GetKeyDown (KeyCode.RightAlt) ||
		    Input.GetKeyDown (KeyCode.LeftAlt) ||
		    Input.GetKeyDown (KeyCode.LeftApple) ||
		    Input.GetKeyDown (KeyCode.LeftCommand) ||
		    Input.GetKeyDown (KeyCode.LeftWindows) ||
		    Input.GetKeyDown (KeyCode.RightApple) ||
		    Input.GetKeyDown (KeyCode.RightCommand) ||
		    Input.GetKeyDown (KeyCode.RightWindows) ||
		    Input.GetKeyDown (KeyCode.AltGr) ||
		    Input.GetKeyDown (KeyCode.Help) ||
		    Input.GetKeyDown (KeyCode.Print) ||
		    Input.GetKeyDown (KeyCode.SysReq) ||
		    Input.GetKeyDown (KeyCode.Break) ||
		    Input.GetMouseButtonDown (0)
        ) {
			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// A companion filter for the arrow keys, Tab, the square brackets, Escape and joystick button
	/// 1. It follows the same convention and returns false when one of them went down this frame.
	/// </summary>
	public static bool checkExcludeKeyCodeExt ()
	{
		if (Input.GetKeyDown (KeyCode.LeftArrow) ||
		    Input.GetKeyDown (KeyCode.RightArrow) ||
		    Input.GetKeyDown (KeyCode.UpArrow) ||
		    Input.GetKeyDown (KeyCode.DownArrow) ||
		    Input.GetKeyDown (KeyCode.Tab) ||
		    Input.GetKeyDown (KeyCode.LeftBracket) ||
		    Input.GetKeyDown (KeyCode.RightBracket) ||
		    Input.GetKeyDown (KeyCode.Escape) ||
		    Input.GetKeyDown (KeyCode.JoystickButton1)
        ) {
			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// A coroutine that waits dTime seconds and then runs action; nothing happens until it is
	/// passed to StartCoroutine. WaitForSeconds counts scaled time, so while Time.timeScale is 0
	/// the action is held back.
	/// </summary>
	public static IEnumerator DelayAction (float dTime, Action action)
	{
		yield return new WaitForSeconds (dTime);
		action ();
	}

	/// <summary>
	/// Returns the largest element, or the sentinel -99999999 when the list is empty. Any element
	/// that is not a boxed int makes the foreach cast throw. Example: [3, 7, -2] gives 7.
	/// </summary>
	public static int GetMaxData (ArrayList arrayList)
	{
		int maxData = -99999999;
		foreach (int intA in arrayList) {
			if (intA > maxData) {
				maxData = intA;
			}
		}
		return maxData;
	}

	/// <summary>
	/// The extension form of the same scan for List&lt;int&gt;; an empty list also gives -99999999.
	/// </summary>
	public static int GetMaxData (this List<int> listData)
	{
		int maxData = -99999999;
		foreach (int intA in listData) {
			if (intA > maxData) {
				maxData = intA;
			}
		}
		return maxData;
	}

	/// <summary>
	/// Sets the text only when obj is non-null and has a UILabel; otherwise the call does nothing.
	/// </summary>
	public static void SetUILableText (GameObject obj, string text)
	{
		if (obj == null) {
			return;
		}
		UILabel lb = obj.GetComponent<UILabel> ();
		if (lb != null) {
			lb.text = text;
		}
	}

	//GetTimeStamp : get Universal Coordinated Time_ 1970~now total Second
	public static int GetTimeStamp ()
	{     
		// Seconds since the Unix epoch in UTC; the int cast truncates the fractional part.
		TimeSpan ts = DateTime.UtcNow - new DateTime (1970, 1, 1, 0, 0, 0, 0);
		return (int)ts.TotalSeconds;
	}

	public static byte[] GetUTF8Buffer (string s)
	{
		System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding ();
		byte[] encodedBytes = utf8.GetBytes (s);
		return encodedBytes;
	}

	public static string GetStringFromUTF8Buffer (byte[] buf)
	{
		System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding ();
		return utf8.GetString (buf);
	}

	/// <summary>
	/// Hashes the UTF-8 bytes of the string with MD5 and writes the 16-byte digest as lowercase
	/// hex.
	/// </summary>
	public static string MD5SUM (string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding ();
		byte[] bytes = ue.GetBytes (strToEncrypt);
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
		byte[] hashBytes = md5.ComputeHash (bytes);
		StringBuilder sb = new StringBuilder ();

		// Each byte is padded to two digits, so 0x0A becomes "0a" rather than "a". Sixteen bytes
		// therefore give 32 characters, and the final PadLeft changes nothing.
		for (int i = 0; i < hashBytes.Length; i++)
			sb.Append (Convert.ToString (hashBytes [i], 16).PadLeft (2, '0'));
			
		return sb.ToString ().PadLeft (32, '0');
	}

	/// <summary>
	/// The byte-array overload of the same hex MD5 digest; a null array returns null instead of
	/// throwing.
	/// </summary>
	public static string MD5SUM (byte[] bytes)
	{
		if (bytes == null) {
			return null;
		}
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
		byte[] hashBytes = md5.ComputeHash (bytes);
		StringBuilder sb = new StringBuilder ();
	
		for (int i = 0; i < hashBytes.Length; i++)
			sb.Append (Convert.ToString (hashBytes [i], 16).PadLeft (2, '0'));
           
		return sb.ToString ().PadLeft (32, '0');
	}

	/// <summary>
	/// Returns null when the key is missing or when the value's text is not "true" or "false" in
	/// any letter case; the parse failure is logged. A null value also lands in the catch, because
	/// calling ToString on it throws.
	/// </summary>
	public static bool? parseBoolFromJsonDict (Dictionary<string,object> dict, string key)
	{
		if (!dict.ContainsKey (key)) {
			return null;
		}
		bool retBool = false;
		try {
			retBool = bool.Parse (dict [key].ToString ());
		} catch (System.Exception ex) {
			Debug.LogError ("parse int err " + ex.Message);
			return null;
		}
		return retBool;
	}

	/// <summary>
	/// Parses the value's text as a long. It has the same contract: null for a missing key, and a
	/// logged null for text that does not parse.
	/// </summary>
	public static long? parseInt64FromJsonDict (Dictionary<string,object> dict, string key)
	{
		if (!dict.ContainsKey (key)) {
			return null;
		}
		long retInt64 = 0;
		try {
			retInt64 = long.Parse (dict [key].ToString ());
		} catch (System.Exception ex) {
			Debug.LogError ("parse int64 err " + ex.Message);
			return null;
		}
		return retInt64;
	}

	/// <summary>
	/// Has the same missing-key and failure contract as the other dictionary parsers. Text with a
	/// decimal part, or a number beyond the int range, yields null.
	/// </summary>
	public static int? parseIntFromJsonDict (Dictionary<string,object> dict, string key)
	{
		if (!dict.ContainsKey (key)) {
			return null;
		}
		int retInt = 0; 
		try {
			retInt = int.Parse (dict [key].ToString ());
		}catch(System.Exception ex){
			Debug.LogError("parse int err " + ex.Message);
			return null;
		}
		return retInt;
	}

	/// <summary>
	/// float.Parse uses the current culture, so that culture decides which decimal and group
	/// separators the stored text must use.
	/// </summary>
	public static float? parseFloatFromJsonDict (Dictionary<string,object> dict, string key)
	{
		if (!dict.ContainsKey (key)) {
			return null;
		}
		float retFloat = 0.0f;
		try {
			retFloat = float.Parse (dict [key].ToString ());
		}catch(System.Exception ex){
			Debug.LogError("parse float err " + ex.Message);
			return null;
		}
		return retFloat;
	}

	/// <summary>
	/// Returns the Base64 of the UTF-8 bytes, and Decrypt reverses it. LocalStorageFileNames builds
	/// misc config file names from this output, so changing it changes which files those keys map
	/// to.
	/// </summary>
	public static string Encrypt (string raw)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] bytes = encoding.GetBytes (raw);
		return Convert.ToBase64String (bytes);
	}

	/// <summary>
	/// Maps a sorting layer from -3 to 2 to its name by offsetting into the table. Example: -1 goes
	/// to index 2 and gives "Reels". A value outside that range throws IndexOutOfRangeException.
	/// </summary>
	public static string ConvertSortingLayerToLayerName (int sortingLayer)
	{
		string[] layerNames = {
			"Background", // -3
			"Slot Background", // -2
			"Reels", // -1
			"Default", 
			"UI", // 1
			"Top" // 2
		};
		return layerNames [sortingLayer + 3];
	}

	/// <summary>
	/// Shows an effect under parent. With only set, an existing child named "Aperture" is reused
	/// and just reactivated, keeping its old position and scale. Otherwise a new copy of
	/// EffectPrefab is instantiated, given sorting order 50, parented, placed at startVec in local
	/// or world space according to bLocal, and scaled.
	/// </summary>
	public static void PlayEffect (GameObject parent, GameObject EffectPrefab,
	                              bool only = true,
	                              float scale = 1.0f,
	                              Vector3? startVec = null,
	                              bool bLocal = true)
	{
		// startVec is optional; a missing value means the origin of the chosen space.
		if (null == startVec) {
			startVec = new Vector3 (0, 0, 0);
		}

		GameObject apreture = null;
		Transform apretureTrans = null;
		if (only) {
			apretureTrans = parent.transform.FindChild ("Aperture");
		}
		// When only is false the lookup is skipped, so each call adds another instance.
		if (apretureTrans == null) {
			apreture = GameObject.Instantiate (EffectPrefab) as GameObject;
			if (apreture != null) {
				apreture.name = "Aperture";
				Renderer render = apreture.GetComponent<Renderer> ();
				// If the root has no renderer, each direct child's renderer gets order 50; deeper
				// descendants keep their own order.
				if (render == null) {
					for (int i = 0; i < apreture.transform.childCount; ++i) {
						render = apreture.transform.GetChild (i).gameObject.GetComponent<Renderer> ();
						if (render != null) {
							render.sortingOrder = 50;
						}
					}
				} else {
					render.sortingOrder = 50;
				}
         
				// Setting transform.parent keeps the world pose, so Unity recomputes localScale
				// here, and the step below multiplies that recomputed value.
				apreture.transform.parent = parent.transform;
				if (bLocal) {
					apreture.transform.localPosition = startVec.Value;
				} else {
					apreture.transform.position = startVec.Value;
				}

				// The factor is scale × 0.01. Example: a prefab at scale 100 under a parent of
				// world scale 1, with scale 2, ends at 100 × 2 × 0.01 = 2.
				apreture.transform.localScale = apreture.transform.localScale * scale * 0.01f;
			}
		} else {
			apreture = apretureTrans.gameObject;
		}

		if (apreture != null) {
			apreture.SetActive (true);
		}
	}

	/// <summary>
	/// This variant looks for a renderer on the root, or else only on a direct child named "body".
	/// It leaves the instance at the local scale produced by parenting.
	/// </summary>
	public static void PlayEffectTest (GameObject parent, GameObject EffectPrefab,
	                                  bool only = true,
	                                  float scale = 1.0f,
	                                  Vector3? startVec = null,
	                                  bool bLocal = true)
	{
		if (null == startVec) {
			startVec = new Vector3 (0, 0, 0);
		}
		
		GameObject apreture = null;
		Transform apretureTrans = null;
		if (only) {
			apretureTrans = parent.transform.FindChild ("Aperture");
		}
		if (apretureTrans == null) {
			apreture = GameObject.Instantiate (EffectPrefab) as GameObject;
			if (apreture != null) {
				apreture.name = "Aperture";
				Renderer render = apreture.GetComponent<Renderer> ();
				if (render == null) {
					Transform bodyTrans = apreture.transform.Find ("body");
					GameObject body = bodyTrans != null ? bodyTrans.gameObject : null;
					if (body) {
						render = body.GetComponent<Renderer> ();
					}
				}
                
				if (render != null) {
					render.sortingOrder = 50;
				}
				
				apreture.transform.parent = parent.transform;
				if (bLocal) {
					apreture.transform.localPosition = startVec.Value;
				} else {
					apreture.transform.position = startVec.Value;
				}

				apreture.transform.localScale = apreture.transform.localScale * 1.0f;
			}
		} else {
			apreture = apretureTrans.gameObject;
		}
		
		if (apreture != null) {
			apreture.SetActive (true);
		}
	}

	/// <summary>
	/// A coroutine variant of the "body" renderer lookup that shrinks the new instance to 0.005 of
	/// its reparented local scale. All the work runs in the first step, before the single yield.
	/// </summary>
	public static IEnumerator PlayEffectCoroutineTest (GameObject parent, GameObject EffectPrefab,
	                                  bool only = true,
	                                  float scale = 1.0f,
	                                  Vector3? startVec = null,
	                                  bool bLocal = true)
	{
		if (null == startVec) {
			startVec = new Vector3 (0, 0, 0);
		}
		
		GameObject apreture = null;
		Transform apretureTrans = null;
		if (only) {
			apretureTrans = parent.transform.FindChild ("Aperture");
		}
		if (apretureTrans == null) {
			apreture = GameObject.Instantiate (EffectPrefab) as GameObject;
			if (apreture != null) {
				apreture.name = "Aperture";
				Renderer render = apreture.GetComponent<Renderer> ();
				if (render == null) {
					Transform bodyTrans = apreture.transform.Find ("body");
					GameObject body = bodyTrans != null ? bodyTrans.gameObject : null;
					if (body) {
						render = body.GetComponent<Renderer> ();
					}
				}
                
				if (render != null) {
					render.sortingOrder = 50;
				}
				
				apreture.transform.parent = parent.transform;
				if (bLocal) {
					apreture.transform.localPosition = startVec.Value;
				} else {
					apreture.transform.position = startVec.Value;
				}
				
				apreture.transform.localScale = apreture.transform.localScale * 0.005f;
			}
		} else {
			apreture = apretureTrans.gameObject;
		}
		
		if (apreture != null) {
			apreture.SetActive (true);
		}

		yield return null;
	}

	/// <summary>
	/// The coroutine form of the effect spawn. If the root has a renderer, it gets order 50 and a
	/// "body" child renderer, when present, gets 51 so the body draws above the root. If the root
	/// has none, the body renderer gets 50. Scaling matches PlayEffect, and all the work happens
	/// before the one-frame yield.
	/// </summary>
	public static IEnumerator PlayEffectCoroutine (GameObject parent, GameObject EffectPrefab,
	                                              bool only = true,
	                                              float scale = 1.0f,
	                                              Vector3? startVec = null,
	                                              bool bLocal = true)
	{
		if (null == startVec) {
			startVec = new Vector3 (0, 0, 0);
		}
		
		GameObject apreture = null;
		Transform apretureTrans = null;
		if (only) {
			apretureTrans = parent.transform.FindChild ("Aperture");
		}
		if (apretureTrans == null) {
			apreture = GameObject.Instantiate (EffectPrefab) as GameObject;
			if (apreture != null) {
				apreture.name = "Aperture";
				Renderer render = apreture.GetComponent<Renderer> ();
				if (render == null) {
					Transform bodyTrans = apreture.transform.Find ("body");
					if (bodyTrans) {
						render = bodyTrans.gameObject.GetComponent<Renderer> ();
					}
				} else {
					Transform bodyTrans = apreture.transform.Find ("body");
					if (bodyTrans != null) {
						Renderer renderBody = bodyTrans.gameObject.GetComponent<Renderer> ();
						if (renderBody != null) {
							renderBody.sortingOrder = 51;
						}
					}
				}
				
				if (render != null) {
					render.sortingOrder = 50;
				}
				
				apreture.transform.parent = parent.transform;
				if (bLocal) {
					apreture.transform.localPosition = startVec.Value;
				} else {
					apreture.transform.position = startVec.Value;
				}
				
				apreture.transform.localScale = apreture.transform.localScale * scale * 0.01f;
			}
		} else {
			apreture = apretureTrans.gameObject;
		}
		
		if (apreture != null) {
			apreture.SetActive (true);
		}
		
		yield return null;
	}

	/// <summary>
	/// The inverse of Encrypt: decodes Base64, then UTF-8. Malformed Base64, or a null input, is
	/// logged and returns null, so callers must handle a null result.
	/// </summary>
	public static string Decrypt (string enc)
	{
		try {
			byte[] bytes = System.Convert.FromBase64String (enc);
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding ();
			return encoding.GetString (bytes);
		} catch (System.Exception ex) {
			Debug.LogError (ex.Message);
			return null;
		}
	}

	// @brief	
	// get meta data from manifest by android plugin
	//
	// @return	
	// string of meta data
	public static string getAndroidMetaData (string key)
	{
		string metaData = null;
		// Gets the current activity from the Java class's static currentActivity field and calls
		// getMetaData on it. The using blocks release both Java references. The Java class must
		// exist at run time, which limits this to Android builds.
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.tortezo.MainActivity")) 
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) 
			{
				metaData = jo.Call<string>("getMetaData", key);
			}
		}
		return metaData;
	}

	// @brief	
	// get username by android plugin
	//
	// @return	
	// string of username
	public static string getUsername ()
	{
		string userName = null;
		// Uses the same activity lookup to call getUsername, which takes no arguments.
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.tortezo.MainActivity")) 
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) 
			{
				userName = jo.Call<string>("getUsername");
			}
		}
		return userName;
	}

	// @brief	
	// get version by android plugin
	//
	// @return	
	// string of version
	public static string getVersion()
	{
		string ver = null;
		// Uses the same activity lookup to call getVersion.
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.tortezo.MainActivity")) 
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) 
			{
				ver = jo.Call<string>("getVersion");
			}
		}
		return ver;
	}

	// @brief	
	// invoke android plugin dialog prompt wether to check version
	//
	// @param newVer new version uploaded
	// @param prompt prompt info of new version
	// @param isForce will the app force to update
	// @param uri where the app to be updated
	public static void BringVersionCheckDlg (string newVer, string prompt, bool isForce, string uri)
	{
		Debug.Log ("prompt ver " + newVer + " prompt " + prompt + " isForce " + isForce + " uri " + uri);
		// Passes all four values to the activity's BringVersionCheckDlg method; nothing is
		// returned to the caller.
		using (AndroidJavaClass jc = new AndroidJavaClass ("com.tortezo.MainActivity")) 
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) 
			{
				jo.Call("BringVersionCheckDlg", newVer, prompt, isForce, uri);
			}
		}
   	}

	/// <summary>
	/// Treats amount as hundredths, so 12345 gives "$123.45". The "n2" format adds group separators
	/// from the current culture, so 123456 gives "$1,234.56" under an English culture.
	/// </summary>
	public static string getCurrencyString(int amount) {
		return "$" + ((float)amount / 100).ToString("n2");
	}

	/// <summary>
	/// Each 1000 experience points add a level, starting at 1: 0–999 gives 1 and 2500 gives 3.
	/// Integer division truncates toward zero, so exp down to -999 still gives 1.
	/// </summary>
	public static int getLevelByExp(int exp) {
		return 1 + exp/1000;
	}

	/// <summary>
	/// Returns the next value of a stored rolling counter in 0..99999 as a string, and saves the
	/// new value on every call.
	/// </summary>
	public static string getRandSeqNo() {
		string randomSeed = LocalStorageHelper.GetConf(RANDOM_SEED_KEY);
		long randomRet;
		// If no value is stored, or it is not a number, the counter restarts at a random point.
		// Random.value can be exactly 1, which gives 100000, and the wrap below handles that.
		if (randomSeed == null || !long.TryParse(randomSeed, out randomRet)) {
			randomRet = Mathf.FloorToInt(MAX_SEQ_NO * UnityEngine.Random.value);
		}
		randomRet++;
		// Wraps after the increment: a stored 99999 becomes 100000 and is reset to 0.
		if (randomRet >= MAX_SEQ_NO) {
			randomRet = 0;
		}
		// A failed save is only logged. The value is still returned, and the next call starts from
		// whatever is still stored.
		if (!LocalStorageHelper.UpdateConf(RANDOM_SEED_KEY, randomRet.ToString())) {
			Debug.LogError("update random seed err");
		}
		return randomRet.ToString();
	}

	/// <summary>
	/// Returns the saved guest name; on first use it creates one and saves it, so the name stays
	/// the same across sessions.
	/// </summary>
	public static string getGuestName () 
	{
		string name = LocalStorageHelper.GetMiscStringConf("guest_name");
		if (name != null)
			return name;

		// Random.Range with int arguments excludes the upper bound, so the number is 0..9999,
		// padded to five digits: 42 gives "Guest00042".
		name = "Guest" + UnityEngine.Random.Range (0, 10000).ToString ("D5");
		
		LocalStorageHelper.UpdateMiscStringConf("guest_name", name);
		 
		return name;
	}
	
	/// <summary>
	/// Copies every element except the one at index into a new array one element shorter, leaving
	/// the source untouched. index must lie within the array; otherwise every element is copied and
	/// the last write runs past the end of the new array and throws.
	/// </summary>
	public static T[] RemoveArrayElementAtIndex <T>(int index, T[] sourceArray) where T : class
    {
        T[] newArray = new T[sourceArray.Length - 1];
        int j = 0;
        for (int i = 0; i < sourceArray.Length; i++)
        {
            if (i != index) newArray[j++] = sourceArray[i];
        }
        return newArray;
    }

	/// <summary>
	/// XORs each byte in place with a fixed constant, so running it twice restores the original
	/// bytes. A null buffer is ignored.
	/// </summary>
	public static void gabXor (byte[] buf)
	{
		if (buf == null) {
			return;
		}
		for (int i = 0; i < buf.Length; i++) {
			buf [i] ^= 0x7c;
		}
	}

    /// <summary>
    /// Copies src to dest in 4096-byte chunks until Read returns 0 at the end of the stream.
    /// Neither stream is closed or rewound.
    /// </summary>
    public static void CopyTo(System.IO.Stream src, System.IO.Stream dest) {
        byte[] bytes = new byte[4096];
        int cnt;
        while((cnt = src.Read(bytes, 0, bytes.Length)) != 0) {
            dest.Write(bytes, 0, cnt);
        }
    }

    /// <summary>
    /// Undoes the same byte XOR in place, which modifies the caller's array, then decompresses the
    /// result as gzip and returns the bytes. If the bytes are not gzip after the XOR, the
    /// decompressor throws. A null input returns null.
    /// </summary>
    public static byte[] gdUnpack (byte[] buf)
    {
        if (buf == null)
        {
            return null;
        }
        for (int i = 0; i < buf.Length; i++)
        {
            buf[i] ^= 0x7c;
        }

        // The using blocks dispose all three streams, whether the method returns or throws.
        using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buf))
        using (System.IO.MemoryStream destStream = new System.IO.MemoryStream())
        using (System.IO.Compression.GZipStream zipStream = new System.IO.Compression.GZipStream(ms,
                                                                     System.IO.Compression.CompressionMode.Decompress)) {
            CopyTo(zipStream, destStream);
            return destStream.ToArray();
        }
    }

	/// <summary>
	/// Moves back to day 1 of the same month and keeps the time of day; for example, day 17 at
	/// 10:00 becomes day 1 at 10:00.
	/// </summary>
	public static System.DateTime FirstDayOfMonth(System.DateTime datetime){
		return datetime.AddDays(1-datetime.Day);
	}

	/// <summary>
	/// Goes to the first of the month, adds one month and subtracts one day. This lands on the
	/// month's last day whatever its length, including February in leap years.
	/// </summary>
	public static System.DateTime LastDayOfMonth(this System.DateTime datetime){
		return datetime.AddDays(1-datetime.Day).AddMonths(1).AddDays(-1);
	}

	/// <summary>
	/// Returns the first day of the previous month with the time of day kept; AddMonths also
	/// handles the step back into the previous year.
	/// </summary>
	public static System.DateTime FirstDayOfPreviousMonth(this System.DateTime datetime){
		return datetime.AddDays(1-datetime.Day).AddMonths(-1);
		
	}

	/// <summary>
	/// Returns one day before the first of the current month, which is the last day of the previous
	/// month.
	/// </summary>
	public static System.DateTime LastDayOfPrdviousMonth(System.DateTime datetime){
		return datetime.AddDays(1-datetime.Day).AddDays(-1);
	}

	public static int GetDayDelta(string startDay, string endDay) {
		var startTime = DateTime.Parse (startDay);
		var endTime = DateTime.Parse(endDay);
		var ts = endTime - startTime;
		
		return 1;
	}
	public static void SetIdleTimerDisabled (bool enable)
	{
    }
}
