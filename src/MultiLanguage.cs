/*
 * Fills a shared word table once for the chosen language. Later InitLang calls return early, even
 * when they pass a different language.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MultiLanguage
{
	private static bool _isInit = false;

	public static Dictionary<string, string> _langDict = new Dictionary<string, string>();

	public static void InitLang(LangType lang)
	{
		if (_isInit) return;

		_isInit = true;

		switch (lang)
		{
		case LangType.CN:
			_langDict.Add("in", "在");
			_langDict.Add("game", "游戏");
			_langDict.Add("win", "赢得");
			_langDict.Add("coin", "金币");
			_langDict.Add("said", "说：");
			break;
		// EN entries carry spaces around them so they can be joined directly to other text, while
		// CN entries have none.
		case LangType.EN:
			_langDict.Add("in", " in ");
			_langDict.Add("game", " game ");
			_langDict.Add("win", " win ");
			_langDict.Add("coin", " coin ");
			_langDict.Add("said", " said: ");
			break;
		}
	}
}
