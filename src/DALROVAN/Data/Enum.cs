/*
 * Two enums describe mini-game outcomes. MiniGameResultType names the kind of result, and
 * MiniGameResultId names one feature of one slot game, with each game given its own numeric block.
 */
namespace DALROVAN.Data
{
    /// <summary>
    /// The members have no explicit values, so they are numbered by position from 0 (STAR) to 10
    /// (NEWMINIGAME); inserting a member renumbers every member after it.
    /// </summary>
    public enum MiniGameResultType
    {
        STAR,
        BONUS,
        PRIOR_PRIZEPOT,
        PRIZEPOT,
        TOKEN,
        DELAYTOKEN,
        DELAYTOKENTRUSTC,
        FREEPLAY,
        DELAYFREEPLAY,
        FREEMANUALPLAY,
        NEWMINIGAME,
        TOKENEXPTRUSTC

    }

    /// <summary>
    /// Every value is explicit, so declaration order does not matter: the LuckyVegas ids 201–203
    /// come after the Pirate block 301–304 and keep their numbers. UpgradeLevel and BonusFreeGame
    /// take 1 and 2.
    /// </summary>
    public enum MiniGameResultId
    {        
        UpgradeLevel = 1,
        BonusFreeGame = 2,           
        CandyMagic_FreePlay = 101,
        CandyMagic_BonusToken = 102,
        CandyMagic_BonusStar = 103,
        FruitFiesta_FreePlay = 151,
        FruitFiesta_Envelope = 152,
        FruitFiesta_Wheel = 153,
        FruitFiesta_Box = 154,
        Pirate_FreePlay = 301,
        Pirate_FindMe = 302,
        Pirate_PrizePot = 303,
        Pirate_BonusPrize = 304,
        LuckyVegas_BonusToken = 201,
        LuckyVegas_DondMiniGame = 202,
        LuckyVegas_Lighten = 203,
        ForestVenture_BonusToken = 402,
        Classic7_Wheel = 451,
        Diamond_FreePlay = 501,
        Diamond_PrizePot = 502,
        Diamond_BonusPrize = 503,
        Diamond_BonusRedRose = 504,
        Diamond_BonusBlueRose = 505,
        MythsOfGreece_FreePlay = 551,
        MythsOfGreece_FindMe = 552,
        Witch_FreePlay = 601,
        Witch_WildMini = 602,
        Witch_OneIn3 = 603,
        Witch_PrizePot = 604,
        WitchFlyGosht = 605,
        WitchRandomWild = 606,
        S10_FreePlay = 611,
        S10_Envelope = 612,
        S10_Wheel = 613,
        S10_Box = 614
    }

}
