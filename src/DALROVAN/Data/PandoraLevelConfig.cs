namespace DALROVAN.Data
{
	// Columns of a level-table row (the lobby's levelConfig): the level, the exp that ends it, (2) its coin reward, and the bet and auto-spin count it unlocks.
	public enum PandoraLevelConfig
	{
		LEVEL = 0,
		EXP = 1,
		RATIO_MIN = 3,
		RATIO_MAX = 4
	}
}
