// Stand-in for UnityEngine.GUI, GUILayout, GUILayoutOption, GUIContent, GUIStyle and GUIStyleState: IMGUI buttons pressed by the host.
namespace UnityEngine
{
	public static class GUI
	{
		internal static string pressed;
		/// <summary>
		/// Draws nothing, and is true once after the host presses this label.
		/// </summary>
		public static bool Button(Rect position, string text) { return Take(text); }
		internal static bool Take(string text)
		{
			if (pressed == null || pressed != text) return false;
			pressed = null;
			return true;
		}
	}

	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Take(text); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void Space(float pixels) { }
	}

	public class GUIContent { }
	public class GUIStyleState { }
	public class GUIStyle
	{
		public int fontSize;
	}
}
