using System;
using UnityEngine;

// The one kept object that holds the client's singleton components, each made on first ask by its class name.
public static class GameSingleton
{
	static GameObject _holder;

	public static object GetInstance(string className)
	{
		if (_holder == null)
		{
			_holder = new GameObject("GameSingleton");
			UnityEngine.Object.DontDestroyOnLoad(_holder);
		}
		Type type = Type.GetType(className);
		if (type == null)
		{
			Debug.LogError("no singleton class " + className);
			return null;
		}
		Component c = _holder.GetComponent(type);
		return c != null ? c : _holder.AddComponent(type);
	}
}
