using System;

// Shared slot constants: the packing of icons and line wins, the reel count, the start-up reels and the wheel's degrees.
public static class PandoraConst
{
	public const int REEL_ITEM_COUNT = 5;

	// A line win: the multiple in the low 32 bits, the pay-table row (8 = jackpot) in bits 32-39, the symbol count - 1 in bits 40-47.
	public static long PANDORA_LINE_SET_COMBINE_POS(int x, int y, long data)
	{
		return (data & 0xFFFFFFFFL) | ((long)(x & 0xFF) << 32) | ((long)(y & 0xFF) << 40);
	}
	public static int PANDORA_LINE_GET_DATA(long v) { return (int)(v & 0xFFFFFFFFL); }
	public static int PANDORA_LINE_POS_X(long v) { return (int)((v >> 32) & 0xFF); }
	public static int PANDORA_LINE_POS_Y(long v) { return (int)((v >> 40) & 0xFF); }

	public static int PANDORA_ICON_GET_ID(short x)
	{
		return DALROVAN.Data.PandoraSlotLinePlay.PANDORA_ICON_GET_ID(x);
	}

	// [reel, item, 0] = symbol id of the tiles shown before the first spin: SlotDiamond's table (SlotWitch holds the same).
	public static short[,,] reelsConfig = SlotDiamond.reelsConfig;

	// Wheel segments as (multiple, degree), eight of 45 degrees; a 0 row would end the table. A wheel config's multiples must be among these.
	public static int[,] wheelPayDegree = new int[,] {
		{ 5, 0 }, { 10, 45 }, { 20, 90 }, { 50, 135 }, { 5, 180 }, { 10, 225 }, { 20, 270 }, { 100, 315 },
	};
}
