// Stand-in for the engine's player loop as a host API: data folders, scene loading, frames, and typed input for the Player and tests.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;
		static string root, data;
		static Stopwatch wall = Stopwatch.StartNew();
		static double lastFrame;
		public static bool RealTime, QuitRequested;

		public static string Root
		{
			get { return root ?? (root = Environment.GetEnvironmentVariable("SLOTCLIENT_ROOT") ?? FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory()); }
			set { root = value; }
		}
		static string FindRoot(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Scenes"))) return d.FullName;
			return null;
		}

		public static string DataPath
		{
			get
			{
				if (data == null) data = Environment.GetEnvironmentVariable("SLOTCLIENT_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "SlotClient");
				Directory.CreateDirectory(data);
				return data;
			}
			set { data = value; }
		}

		public static string SceneName { get { return Scenes.current; } }
		public static void LoadScene(string name) { Scenes.Request(name); Scenes.LoadNow(); }
		public static void Step(float dt) { Engine.Frame(dt); }

		public static void RunFor(float seconds)
		{
			if (!RealTime)
			{
				for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; i--) Step(FrameTime);
				return;
			}
			double end = wall.Elapsed.TotalSeconds + seconds;
			do
			{
				double wait = lastFrame + FrameTime - wall.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				double now = wall.Elapsed.TotalSeconds;
				Step((float)Math.Min(now - lastFrame, 1.0 / 3));
				lastFrame = now;
			} while (wall.Elapsed.TotalSeconds < end);
		}

		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split(new char[] { '/' }, 2);
			foreach (GameObject r in Engine.roots.ToArray())
				if (r.name == parts[0] && !r.destroyed)
				{
					Transform t = parts.Length == 1 ? r.transform : r.transform.Find(parts[1]);
					if ((object)t != null) return t.gameObject;
				}
			return null;
		}

		static GameObject Need(string path)
		{
			GameObject g = Find(path);
			if ((object)g == null) Console.WriteLine("no object " + path);
			return g;
		}

		public static bool Click(string path)
		{
			GameObject g = Need(path);
			if ((object)g == null) return false;
			g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			// A second tap on the same object within a quarter second is also a double click, as NGUI's UICamera tells it.
			if ((object)g == lastClick && Time.realtimeSinceStartup - lastClickTime < 0.25f)
				g.SendMessage("OnDoubleClick", null, SendMessageOptions.DontRequireReceiver);
			lastClick = g;
			lastClickTime = Time.realtimeSinceStartup;
			return true;
		}
		static GameObject lastClick;
		static float lastClickTime = -1f;

		public static bool Press(string path, float seconds)
		{
			GameObject g = Need(path);
			if ((object)g == null) return false;
			g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			RunFor(seconds);
			g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			return true;
		}

		public static void Key(string name) { Input.Queue((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }
		public static void Gui(string label) { GUI.pressed = label; }

		public static GameObject Open(string path)
		{
			string file = Path.Combine(Root, "Resources", path + ".json");
			if (File.Exists(file)) return ViewLoader.BuildFile(file, true);
			Console.WriteLine("no view " + path);
			return null;
		}

		public static string Dump(string path)
		{
			StringBuilder sb = new StringBuilder();
			if (string.IsNullOrEmpty(path)) { foreach (GameObject r in Engine.roots.ToArray()) Dump(r, 0, sb); }
			else { GameObject g = Need(path); if ((object)g != null) Dump(g, 0, sb); }
			return sb.ToString();
		}

		static void Dump(GameObject g, int depth, StringBuilder sb)
		{
			if (!g.activeSelf || g.destroyed) return;
			sb.Append(' ', depth * 2).Append(g.name);
			foreach (Component c in g.components)
			{
				Show(c, "text", typeof(string), " \"{0}\"", sb);
				Show(c, "spriteName", typeof(string), " [{0}]", sb);
				Show(c, "value", typeof(float), " ={0}", sb);
				SpriteRenderer sr = c as SpriteRenderer;
				if (sr != null && sr.enabled && (object)sr.sprite != null) sb.Append(" <").Append(sr.sprite.name).Append('>');
			}
			sb.AppendLine();
			foreach (Transform ch in g.transform.children) Dump(ch.gameObject, depth + 1, sb);
		}

		static void Show(Component c, string member, Type type, string format, StringBuilder sb)
		{
			PropertyInfo p = c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
			FieldInfo f = p == null ? c.GetType().GetField(member, BindingFlags.Public | BindingFlags.Instance) : null;
			if (p != null && p.PropertyType == type && p.CanRead) sb.AppendFormat(format, p.GetValue(c));
			else if (f != null && f.FieldType == type) sb.AppendFormat(format, f.GetValue(c));
		}

		public static void Quit()
		{
			Tell("OnApplicationQuit", null);
		}

		// The app going to the background (true) or coming back (false), as the host tells the running behaviours.
		public static void Pause(bool paused)
		{
			Tell("OnApplicationPause", paused);
		}

		static void Tell(string message, object value)
		{
			foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
				if (!mb.destroyed) Engine.Invoke(mb, message, value, false);
		}
	}
}
