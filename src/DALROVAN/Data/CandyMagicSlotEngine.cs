/*
 * Slot engine with id "s4" that uses the base payout and then doubles the total and line payout on
 * free spins, so a base total of 150 becomes 300.
 */
using System;

namespace DALROVAN.Data
{
    public class CandyMagicSlotEngine : SlotEngine
    {
        public CandyMagicSlotEngine()        
        {
            _id = "s4";
        }

        public override string MachineName { get { return "CandyMagic"; } }
        public override string Version { get { return "1"; } }

        protected override void CalculatePayout(ISpinResult result)
        {
            base.CalculatePayout(result);
            if (result.FreeSpin)
            {
                result.TotalPayout *= 2;
                result.TotalLinePayout *= 2;
            }
        }

    }
}
