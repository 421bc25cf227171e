using System;
using System.Runtime.CompilerServices;
using Facebook.MiniJSON;
using System.Security.Cryptography;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

public class DetailInfo
{
	public int _numberOfJackpot;
	public int _numberOfMegawin;
	public System.Int64 _biggestWin;
	public System.Int64 _totalWinOfThisWeek;
}
