namespace DALROVAN.Data
{
	// Symbol ids of the engine's reels (1-8 pay, 9 jackpot, 10 scatter, 11 bonus, 12 wild); Number5 ends the low-paying ones.
	public enum PandoraItem
	{
		Number5 = 5
	}
}
