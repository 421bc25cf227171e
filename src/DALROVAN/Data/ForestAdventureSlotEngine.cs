/*
 * Binds the ForestAdventure machine to id s5, version 1, on the shared SlotEngine logic.
 */
namespace DALROVAN.Data
{
	public class ForestAdventureSlotEngine : SlotEngine
	{
		public ForestAdventureSlotEngine()
		{
			_id = "s5";
		}

		public override string MachineName { get { return "ForestAdventure"; } }
		public override string Version { get { return "1"; } }
	}
}
