using System;
using System.Collections.Generic;

namespace DALROVAN.Data
{
	// One mini-game outcome as the slot screen builds it (level-up, results read from the server).
	public class MiniGameResult : IMiniGameResult
	{
		public MiniGameResultType ResultType { get; set; }
		public List<int> ListData { get; set; }
		public Int32 TotalPayout { get; set; }
		public Int32 BonusPayout { get; set; }
		public Int32 ResultId { get; set; }
		public Int32 LineNum { get; set; }
		public Int32 Multiplier { get; set; }
		public String Name { get; set; }

		public void Destroy()
		{
			ListData = null;
		}
	}
}
