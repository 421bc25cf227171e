// Small enums of the slot screens and mini-games. Tile types are symbol id - 1 (ReelItem.SetTileType).
public enum MoveType { Spin = 2, End = 3 }
public enum SlotMoveType { UP = 1 }
public enum eSlotTile { FreePlay_S1 = 9, Fish_S2 = 10 }
public enum TILE_TYPE { BONUS_1 = 6, Wild = 11 }

public class AchManager
{
	// Achievement condition ids after GameAchievement's 0-23.
	public enum ACH_COUNT { SUMM_S10_EXCUTE_MINIGAMES = 24 }
}

// Results of a social kit's Login callback.
public static class SKLoginResult
{
	public const int SUCCESS = 0;
}
