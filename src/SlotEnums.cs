// Small enums of the slot screens and mini-games. Tile types are symbol id - 1 (ReelItem.SetTileType).
public enum MoveType { Spin = 2, End = 3 }
public enum SlotMoveType { UP = 1 }
// Pirate's tiles: the scatter (symbol 10) starts free play, the bonus (symbol 11) find-me, as its config's scatter and bonus blocks.
public enum eSlotTile { FreePlay_S1 = 9, Fish_S2 = 10 }
// BONUS_1: the box symbol 7 (as FruitFiestaBoxGame's tile 6); Wild: symbol 12, the engines' wild.
public enum TILE_TYPE { BONUS_1 = 6, Wild = 11 }

public class AchManager
{
	// Achievement condition ids: S10's box plays FruitFiesta's box (as S10WheelGame sends FruitFiesta's wheel id 11), so it counts the same.
	public enum ACH_COUNT { SUMM_S10_EXCUTE_MINIGAMES = GameAchievement.FruitFiestaGift }
}

// Results of a social kit's Login callback.
public static class SKLoginResult
{
	public const int SUCCESS = 0;
}
