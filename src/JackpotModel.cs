/*
 * Holds jackpot pool amounts keyed by string and makes them grow. Init snapshots the keys, and
 * each Update adds a random 100 to 199 to every pool. Call Init after filling the dictionary,
 * because until then Update does nothing and keys added later are never raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DALROVAN.Protocol;
using DALROVAN.Protocol.slot;

public class JackpotModel
{
    public Dictionary<string, int> _jackpotPoolDict = new Dictionary<string, int>();                    //显示jackpot面板请求得到的数据

    public bool isUpdated;
    int detal;
    int i,tmp;
    public List<string> _keys;
 
    public void Init()
    {
        _keys = new List<string>(_jackpotPoolDict.Keys);
    }
    public void Update()
    {
        if(_keys==null) return;
        for(i=0;i<_keys.Count;i++)
        {
            detal = UnityEngine.Random.Range(100,200);
            tmp = _jackpotPoolDict[_keys[i]]+detal;
            _jackpotPoolDict[_keys[i]] = tmp;
        }
    }
}
