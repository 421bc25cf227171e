/*
 * Binds the Diamond machine to id s8, version 1, with a five-row reel matrix.
 */
namespace DALROVAN.Data
{
	public class DiamondSlotEngine : SlotEngine
	{
		public DiamondSlotEngine()
		{
			_id = "s8";
			_matrixRow = 5;
		}

		public override string MachineName { get { return "Diamond"; } }
		public override string Version { get { return "1"; } }
	}
}
