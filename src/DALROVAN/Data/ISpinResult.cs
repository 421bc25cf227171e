/*
 * Contract for the outcome of one spin. It carries an Int16 grid, per-line wins, payout totals,
 * mini-game results and free-spin counters. The bet settings, spin number, token amount and TrustC
 * are read-only, while the totals and the spin counters can be written.
 */
using System;
namespace DALROVAN.Data
{
    public interface ISpinResult
    {
        int Bonus
        {
            get;
            set;
        }
        int Scatter
        {
            get;
            set;
        }
        int PayToken
        {
            get;
            set;
        }

        IMiniGameResult[] MiniGameResults
        {
            get;
            set;
        }

        Int64 TotalLine
        {
            get;
            set;
        }

        /// <summary>
        /// A two-dimensional Int16 array, indexed by two coordinates.
        /// </summary>
        Int16[,] Matrix
        {
            get;
            set;
        }

        Int64[] LineWins
        {
            get;
            set;
        }

        Int32 BonusPayout
        {
            get;
            set;
        }

        Int64 TotalPayout
        {
            get;
            set;
        }

        Int64 TotalLinePayout
        {
            get;
            set;
        }

        Int64 TotalMiniGamePayout
        {
            get;
            set;
        }

        /// <summary>
        /// AmoutToken through FreeCount have only getters, so their values come from the
        /// implementing class and callers cannot change them through this interface.
        /// </summary>
        int AmoutToken
        {
            get;
        }

        int BetUnit
        {
            get;
        }

        int BetLines
        {
            get;
        }

        int SpinNumber
        {
            get;
        }

        bool TrustC
        {
            get;
        }

        int FreeCount
        {
            get;
        }

        bool FreeSpin
        {
            get;
            set;
        }

        int PresentSpinRemaining
        {
            get;
            set;
        }

        int FreeSpinRemaining
        {
            get;
            set;
        }

        void addMiniResult(IMiniGameResult result);

        int TryGetTotalLines();

        /// <summary>
        /// CalculatePayout returns nothing, so anything it works out can only surface through the
        /// settable payout properties. TryGetTotalLines returns an int, although TotalLine is
        /// Int64.
        /// </summary>
        void CalculatePayout();
    }

}
