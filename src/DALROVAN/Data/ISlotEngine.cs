/*
 * Internal contract for a slot engine. It exposes its payout table and its maximum pay lines, and
 * Spin(bu, bl, fs) produces an ISpinResult.
 */
using System.Collections.Generic;
namespace DALROVAN.Data
{
    internal interface ISlotEngine
    {
        List<List<int>> PayoutTable
        {
            get;
        }

        ISpinResult Spin(int bu, int bl, bool fs);

        int MaxPayLines
        {
            get;
        }

        void Destroy();
    }

}
