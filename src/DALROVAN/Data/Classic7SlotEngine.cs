/*
 * Slot engine with id "s6" with no free-spin reels, whose wheel bonus needs an active pay line
 * unless debug mode is on, as the mini-game config says.
 */
using System;

namespace DALROVAN.Data
{
    public class Classic7SlotEngine : SlotEngine
    {
        public Classic7SlotEngine()
        {
            _id = "s6";
        }

        protected override bool HasFreeReel()
        {
            return false;
        }

        protected override bool BonusOnActivePayLine()
        {

            if (_debugMode)
                return false;
            // Reads the flag from the "wheel" mini-game entry of the machine config.
            return _configData.getMiniGame("wheel")._mustOnActivePayLine;
        }

        public override string MachineName
        {
            get { return "Classic7"; }
        }
        public override string Version
        {
            get { return "1"; }
        }
    }
}
