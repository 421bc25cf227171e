/*
 * Lazily created singleton model holding a list of tournament entries, which GenTestData rebuilds
 * from five parallel arrays. Entry i takes index i from each array, and its expiry is the current
 * time plus seconds[i], stored as a string.
 */
using System;
using System.Collections.Generic;

public class ToutnamentModel
{
    private static ToutnamentModel _instance;
    private string[] titleTexts = { "10", "15", "20", "30", "45" };
    private string[] slotIds = { "s3", "s5", "s9", "s8", "s6" };
    private int[] enterFees = { 1000, 1000, 1000, 1000, 1000 };
    private int[] prizePools = { 10000, 20000, 30000, 40000, 50000 };
    private int[] players = { 100, 200, 300, 400, 500 };
    /// <summary>
    /// Each duration is also kept as timeInSecond; 600 gives an expiry ten minutes after generation
    /// and a starting countdown of 10:00.
    /// </summary>
    private int[] seconds = { 600, 900, 1200, 1800, 2700 };

    public List<ToutnamentItem> _toutnamentItems = new List<ToutnamentItem>();

    public static ToutnamentModel Inst
    {
        get
        {

            if (_instance == null)
                _instance = new ToutnamentModel();
            return _instance;
        }
    }

    public void Init()
    {

    }

    public void GenTestData()
    {
        DateTime now = DateTime.Now;
        // Clearing first makes repeated calls replace the five entries instead of appending five
        // more.
        _toutnamentItems.Clear();
        for (int i = 0; i < 5; i++)
        {
            ToutnamentItem item = new ToutnamentItem();
            item.slotId = slotIds[i];
            item.enterFee = enterFees[i];
            item.prizePool = prizePools[i];
            item.expireTime = now.AddSeconds(seconds[i]).ToString();
            item.timeInSecond = seconds[i];
            item.players = players[i];
            _toutnamentItems.Add(item);
        }
    }
}

public class ToutnamentItem
{
    public string slotId;
    public int enterFee;
    public int prizePool;
    public string expireTime;
    public int timeInSecond;
    public int players;
}
