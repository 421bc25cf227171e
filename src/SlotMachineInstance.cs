/*
 * Holds slot-wide state: a lazily created SlotMachineInstance singleton that exposes win
 * configuration, plus plain holders for free-play progress and for per-machine bet, cash and win
 * values.
 */
using UnityEngine;
using System;
using DALROVAN.Data;
public class SlotMachineInstance{
	private int _type;
	public int Type
	{
		get {return _type;}
		set{_type = value;}
	}
	private static SlotMachineInstance _instance;
	public static SlotMachineInstance Inst
	{
		get 
		{
			// Created on first access; later calls return the same object.
			if(_instance == null)
				_instance = new SlotMachineInstance();
			return _instance;
		}
	}
	public ConfigDataWins Wins
	{
		get {
			// Both branches return SlotBase.Inst.Wins, so Type does not change the result.
			if(_type == 0)
				return SlotBase.Inst.Wins;
			else
				return SlotBase.Inst.Wins;

		}
	}
}
#region FreePlay Data
public class FreePlayData
{
	public int freePlayCount;//正在进行的第几次成功(用于 "已进行30次免费游戏"中) 初始为0
	public int freeSpinTotal;//总共领取了多少次免费游戏，用于发放和显示"恭喜您获得30次免费游戏。"
	public bool isFreePlay;
	/// <summary>
	/// Not set in the constructor, so it starts at the int default of 0.
	/// </summary>
	public int freeTotalMoney;
	public FreePlayData()
	{
		freePlayCount = 0;
		freeSpinTotal = 0;
		isFreePlay = false;
	}
}
#endregion FreePlay Data
#region SLOT_DATA
public class SlotData
{
	public bool isInput = true;

    public int _totalMiniGameToken    = 0;
    public int _totalMiniGameFreeCount = 0;
    public int _betLines = 15;
    public int _betPerLines = 10;

    public long _myCash = 0;
    public long _lastMyCash = 0;
    public long _lastUserExp = 0;

    public int _totalWin = 0;
    public int _totalBet = 0;

    public bool _has5OfAKind = false;
    public bool _hasJackpot = false;
}
#endregion
