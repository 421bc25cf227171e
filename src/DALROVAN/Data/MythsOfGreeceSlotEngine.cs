/*
 * Binds the MythsOfGreece machine to id s7, version 1, on the shared SlotEngine logic.
 */
namespace DALROVAN.Data
{
	public class MythsOfGreeceSlotEngine : SlotEngine
	{
		public MythsOfGreeceSlotEngine()
		{
			_id = "s7";
		}

		public override string MachineName { get { return "MythsOfGreece"; } }
		public override string Version { get { return "1"; } }
	}
}
