// Stand-in for UnityEngine.Debug, Application, LogType, RuntimePlatform and UnityException: logging, level loading, data paths.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	public static class Debug
	{
		public static void Log(object message) { Application.Emit(Convert.ToString(message), LogType.Log); }
		public static void LogWarning(object message) { Application.Emit(Convert.ToString(message), LogType.Warning); }
		public static void LogError(object message) { Application.Emit(Convert.ToString(message), LogType.Error); }
		public static void LogException(Exception exception) { Application.Emit(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace); }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback handler;
		public static void RegisterLogCallback(LogCallback callback) { handler = callback; }

		internal static void Emit(string text, LogType type) { Emit(text, type, handler != null ? Environment.StackTrace : ""); }
		internal static void Emit(string text, LogType type, string stack)
		{
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if (type == LogType.Exception) Console.WriteLine(stack);
			LogCallback h = handler;
			if (h != null) h(text, stack, type);
		}

		/// <summary>
		/// Always Android in this stub, unlike Unity, which reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		public static string loadedLevelName { get { return Scenes.current; } }
		public static void LoadLevel(string name) { Scenes.Request(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Scenes.Request(name); }
		/// <summary>
		/// Only logs the address here, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { EngineHost.QuitRequested = true; }
	}
}
