/*
 * Binds the FruitFiesta machine to id s1, version 1, on the shared SlotEngine logic.
 */
namespace DALROVAN.Data
{
	public class FruitFiestaSlotEngine : SlotEngine
	{
		public FruitFiestaSlotEngine()
		{
			_id = "s1";
		}

		public override string MachineName { get { return "FruitFiesta"; } }
		public override string Version { get { return "1"; } }
	}
}
