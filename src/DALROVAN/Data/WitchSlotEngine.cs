/*
 * Slot engine for config id s9 with a 5-row matrix; it overrides only the base engine's name and
 * version.
 */
using UnityEngine;
using System;
using DALROVAN.Data;
using DALROVAN.MiniGame;


namespace DALROVAN.Data
{
	public class WitchSlotEngine : SlotEngine
	{
		public WitchSlotEngine ()
		{
			_id = "s9";
			_matrixRow = 5;
		}

        public override string MachineName
        {
            get { return "WitchSlotEngine"; }
        }
        public override string Version
        {
            get { return "1"; }
        }

    }
}
