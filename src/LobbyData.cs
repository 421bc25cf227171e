/*
 * Holds the lobby configuration received as a JSON dictionary and rebuilds it into typed objects.
 * LobbyData.LoadFromJSONObj reads the top-level fields and hands nested dictionaries to
 * FreeChipsConf, SocialConnectConf, LobbyGameConf and ShieldInfoConf, while item and gift lists go
 * through JsonHelper. A missing required part makes a load return false, but fields set before
 * that point keep their new values, so a failed load can leave an object partly updated. ToJSONObj
 * writes the same keys back, so a saved copy can be reloaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeChipsConf : IJSONObj
{
    public int intervalMin; // 两次获赠免费筹码之间的时间差
    public int amount; // 赠送的筹码数量

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data ["intervalMin"] = intervalMin;
        data ["amount"] = amount;
        return data;
    }
    
    /// <summary>
    /// Both keys are required. If intervalMin parses but amount does not, intervalMin has already
    /// been overwritten when false is returned.
    /// </summary>
    public bool LoadFromJSONObj(Dictionary<string, object> objDict) 
    {
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "intervalMin");
            if (val == null) return false;
            intervalMin = (int)val;
        }
        
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "amount");
            if (val == null) return false;
            amount = (int)val;
        }

        return true;
    }
}

public class LobbyGameConf: IJSONObj
{
    public int maxMultiple; // 推荐游戏的跳转 滑动方式从最大赔付 100 倍开始
    public int betMultiple;
    public int promoLessChips;
    public int promoLessChips2;
    public int promoAmountMul;
    public int newUserFreeSpin;
    public int noviceLessChips;
    public int noviceMoreChips;
    public int freeSpins;
    public int vipFreeSpins;

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data ["bet_multiple"] = betMultiple;
        data ["promo_less_chips"] = promoLessChips;
        data ["promo_amount_mul"] = promoAmountMul;
        data ["promo_less_chips_2"] = promoLessChips2;
        
        // The key "max_Multiple" keeps this exact casing because LoadFromJSONObj looks it up the
        // same way.
        data ["max_Multiple"] = maxMultiple;
        data ["new_user_free_spin"] = newUserFreeSpin;
        data ["novice_less_chips"] = noviceLessChips;
        data ["novice_more_chips"] = noviceMoreChips;
        data ["free_spins"] = freeSpins;
        data ["vip_free_spins"] = vipFreeSpins;
        return data;
    }

    /// <summary>
    /// Each field is first set to a fixed default and is replaced only when its key parses as an
    /// integer, so this never returns false. For example, a missing "bet_multiple" leaves
    /// betMultiple at 40, while "bet_multiple": 50 gives 50.
    /// </summary>
    public bool LoadFromJSONObj(Dictionary<string, object> objDict)
    {
        betMultiple = 40;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "bet_multiple");
            if (val != null) betMultiple = (int)val;
        }
        
        promoLessChips = 3000;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "promo_less_chips");
            if (val != null) promoLessChips = (int)val;
        }
        
        promoLessChips2 = 5000;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "promo_less_chips_2");
            if (val != null) promoLessChips2 = (int)val;
        }
        
        promoAmountMul = 3;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "promo_amount_mul");
            if (val != null) promoAmountMul = (int)val;
        }
        
        maxMultiple = 100;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "max_Multiple");
            if (val != null) maxMultiple = (int)val;
        }

        newUserFreeSpin = 5;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "new_user_free_spin");
            if (val != null) newUserFreeSpin = (int)val;
        }
        
        noviceLessChips = 2500;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "novice_less_chips");
            if (val != null) noviceLessChips = (int)val;
        }

        noviceMoreChips = 15000;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "novice_more_chips");
            if (val != null) noviceMoreChips = (int)val;
        }

        freeSpins = 5;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "free_spins");
            if (val != null) freeSpins = (int)val;
        }

        vipFreeSpins = 10;
        {
            int? val = Utilities.parseIntFromJsonDict(objDict, "vip_free_spins");
            if (val != null) vipFreeSpins = (int)val;
        }
        return true;
    }
}

public class LobbyData : IJSONObj
{
    public string bgURL = null;
    public ShieldInfoConf shieldInfoConf = null;
    public FreeChipsConf freeChipsConf;
    public SocialConnectConf socialConnectConf;
    public List<LobbyItemData> items;
    public List<List<long>> levelConfig;
    public LobbyGameConf lobbyGameConf;
    public GiftsConf giftsConf;
    public int dontSortItems;

    public Dictionary<string, object> ToJSONObj()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data ["bgURL"] = bgURL;
        // freeChipsConf and socialConnectConf are dereferenced without checks, so both must be set
        // before serializing. The optional parts below are written only when they are non-null.
        data ["freeChipsConf"] = freeChipsConf.ToJSONObj();
        data ["socialConnectConf"] = socialConnectConf.ToJSONObj();
        data ["items"] = JsonHelper.ToListOfObjs<LobbyItemData>(items);
        data["dontSortItems"] = dontSortItems;
        if (levelConfig != null) data["levelConfig"] = levelConfig;
        if (shieldInfoConf != null) data["shieldInfo"] = shieldInfoConf.ToJSONObj();
        if (lobbyGameConf != null) data["game_config"] = lobbyGameConf.ToJSONObj();
        // Gifts are written as a bare list, the same shape that LoadFromJSONObj reads into
        // giftsConf.items.
        if (giftsConf != null) data["gifts_config"] = JsonHelper.ToListOfObjs<GiftItemData>(giftsConf.items);
        return data;
    }
    
    public bool LoadFromJSONObj(Dictionary<string, object> objDict) 
    {
        // bgURL is optional, and a non-string value makes it null.
        if (objDict.ContainsKey("bgURL")) bgURL = objDict["bgURL"] as string;

        freeChipsConf = new FreeChipsConf();
        // freeChipsConf and socialConnectConf are required. A false result from their own load
        // ends this load, and an absent key makes the dictionary indexer throw
        // KeyNotFoundException.
        if (!freeChipsConf.LoadFromJSONObj(objDict["freeChipsConf"] as Dictionary<string, object>)) return false;

        socialConnectConf = new SocialConnectConf();
        if (!socialConnectConf.LoadFromJSONObj(objDict["socialConnectConf"] as Dictionary<string, object>)) return false;

        {
            // "items" is also required and is read with the indexer. dontSortItems defaults to 0
            // when its key is absent or is not an integer.
            List<object> jsonObjs = objDict["items"] as  List<object>;
            if (jsonObjs == null) return false;
            items = JsonHelper.LoadFromListOfObjs<LobbyItemData>(jsonObjs);
            dontSortItems = 0;
            {
                int? val = Utilities.parseIntFromJsonDict(objDict, "dontSortItems");
                if(val != null) dontSortItems = (int)val;
            }
        }

        if (objDict.ContainsKey ("levelConfig")) {
            List<object> levelConfigObjs = objDict ["levelConfig"] as List<object>;
            if (levelConfigObjs != null) {
                levelConfig = new List<List<long>>();
                // Each row must be a list and each value a boxed long, because the foreach casts
                // and unboxes them explicitly. For example, [[1, 500], [2, 1200]] gives two rows
                // of two longs.
                foreach (List<object> lc in levelConfigObjs) {
                    List<long> row = new List<long>();
                    foreach (long val in lc) {
                        row.Add(val);
                    }
                    levelConfig.Add(row);
                }
            }
        }

        // Nested load results are ignored here. A value that is not a dictionary leaves a freshly
        // constructed object, so shieldInfoConf is non-null whenever the key exists.
        if (objDict.ContainsKey ("shieldInfo")) {
            shieldInfoConf = new ShieldInfoConf();
            if (shieldInfoConf != null) {
                Dictionary<string, object> shieldInfoObjs = objDict ["shieldInfo"] as Dictionary<string, object>;
                if (shieldInfoObjs != null) shieldInfoConf.LoadFromJSONObj(shieldInfoObjs);
            }
        }

        if (objDict.ContainsKey ("game_config")) {
            // A LobbyGameConf that is created but not loaded keeps all its fields at 0, not the
            // defaults that LoadFromJSONObj assigns. This is what happens when "game_config" is
            // not a dictionary.
            lobbyGameConf = new LobbyGameConf();
            if (lobbyGameConf != null) {
                Dictionary<string, object> gameConfObjs = objDict ["game_config"] as Dictionary<string, object>;
                if (gameConfObjs != null) lobbyGameConf.LoadFromJSONObj(gameConfObjs);
            }
        }

        if (objDict.ContainsKey("gifts_config")) {
            giftsConf = new GiftsConf();
            if (giftsConf != null) {
                List<object> giftsConfObjs = objDict ["gifts_config"] as List<object>;
                // Unlike the other optional parts, a "gifts_config" value that is not a list fails
                // the whole load, after every earlier field has already been assigned.
                if (giftsConfObjs == null) return false;
                giftsConf.items = JsonHelper.LoadFromListOfObjs<GiftItemData>(giftsConfObjs);
            }
        }

        return true;
    }
}
