// Stand-in for UnityEngine.Input and KeyCode: keys fed by the host (one frame each); no mouse, touch or tilt.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None, A, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, AltGr, B, Break, C, CapsLock, D, DownArrow, E, Escape, F, F1, F10, F11, F12, F2, F3, F4, F5, F6, F7, F8, F9, G, H, Help, I, J, JoystickButton1, K, L, LeftAlt, LeftApple, LeftArrow, LeftBracket, LeftCommand, LeftControl, LeftShift, LeftWindows, M, Menu, N, Numlock, O, P, Print, Q, R, RightAlt, RightApple, RightArrow, RightBracket, RightCommand, RightControl, RightShift, RightWindows, S, ScrollLock, SysReq, T, Tab, U, UpArrow, V, W, X, Y, Z }

	public static class Input
	{
		static Queue<KeyCode> queued = new Queue<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		internal static void Queue(KeyCode k) { lock (queued) queued.Enqueue(k); }
		internal static void BeginFrame()
		{
			up = down;
			down = new HashSet<KeyCode>();
			lock (queued) while (queued.Count > 0) down.Add(queued.Dequeue());
			up.ExceptWith(down);
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Held keys are not tracked: true only in the key's one queued frame, unlike Unity, where
		/// it stays true while the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
	}
}
