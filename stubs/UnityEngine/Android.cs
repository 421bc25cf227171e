// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject: a device without the named Java classes; each call is logged and typed calls give the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected string name;
		internal AndroidJavaObject(string name, bool _) { this.name = name; }

		public void Call(string method, params object[] args) { Log(method, args); }
		public T Call<T>(string method, params object[] args) { Log(method, args); return default(T); }
		public T GetStatic<T>(string field)
		{
			Log(field, null);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name + "." + field, false) : default(T);
		}
		public void Dispose() { }

		void Log(string member, object[] args)
		{
			Debug.Log("[Android] " + name + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")") + ": no such Java class on this device");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false) { }
	}
}
