/*
 * Binds the LuckyVegas machine to id s2, version 1, on the shared SlotEngine logic.
 */
namespace DALROVAN.Data
{
	public class LuckyVegasSlotEngine : SlotEngine
	{
		public LuckyVegasSlotEngine()
		{
			_id = "s2";
		}

		public override string MachineName { get { return "LuckyVegas"; } }
		public override string Version { get { return "1"; } }
	}
}
