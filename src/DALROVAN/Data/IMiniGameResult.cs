/*
 * Contract for one mini-game outcome. Every field can be read and written: its kind, an integer
 * list, the total and bonus payouts, the id, the line number, the multiplier and the name. Destroy
 * is also part of the contract.
 */
using System;
using System.Collections.Generic;
namespace DALROVAN.Data
{
    public interface IMiniGameResult
    {
        void Destroy();

        MiniGameResultType ResultType
        {
            get;
            set;
        }
        List<int> ListData
        {
            get;
            set;
        }
        /// <summary>
        /// Payouts here are Int32, while the ISpinResult that holds these results keeps its totals
        /// as Int64.
        /// </summary>
        Int32 TotalPayout
        {
            get;
            set;
        }
        Int32 BonusPayout
        {
            get;
            set;
        }
        Int32 ResultId
        {
            get;
            set;
        }
        Int32 LineNum
        {
            get;
            set;
        }
        Int32 Multiplier
        {
            get;
            set;
        }
        String Name
        {
            get;
            set;
        }
    }

}
