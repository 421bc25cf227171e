// Stand-in for UnityEngine.Screen, Resolution, SystemInfo and TouchScreenKeyboard: a 1280x720 landscape device whose on-screen keyboard takes the host's typed text.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
		// One device per data folder (its storage), so two Players with their own data are two devices.
		public static string deviceUniqueIdentifier
		{
			get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName + "/" + EngineHost.DataPath))).ToLowerInvariant(); }
		}
	}

	public enum TouchScreenKeyboardType { Default = 0, NumberPad = 4 }

	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard open;
		public string text;
		public bool done { get; private set; }
		public bool wasCanceled { get { return false; } }

		TouchScreenKeyboard(string text) { this.text = text; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string placeholder = "")
		{
			return open = new TouchScreenKeyboard(text);
		}

		// The user types into the open keyboard and presses done; false when no keyboard is open.
		public static bool Type(string text)
		{
			if (open == null) return false;
			open.text = text;
			open.done = true;
			open = null;
			return true;
		}
	}
}
