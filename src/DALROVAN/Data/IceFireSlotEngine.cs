/*
 * Defines the IceFire slot engine, which runs the base SlotEngine with four matrix rows and never
 * reports a prize pot. Its helper drops a given item onto a random cell that no winning line
 * covers and that holds an item up to Number5.
 */
using UnityEngine;
using DALROVAN.Data;
using System.Collections.Generic;
using System;
namespace DALROVAN.Data
{
	class IceFireSlotEngine : SlotEngine
	{
		List<int> _listRedRoseData;
		int _bonusRedRose;
		public IceFireSlotEngine():base()
		{
			_id = "s10";
		}
		public override string MachineName
		{
			get
			{
				return "IceFire";
			}
		}

		 public override bool Initialize()
		 {
		     // Set before base.Initialize so that call already sees four rows.
		     _matrixRow = 4;
		     if (!base.Initialize())
		         return false;
			 return true;
		 }
		 public override void Destroy()
		 {
		     base.Destroy();
		 }

       /// <summary>
       /// Marks each cell on every winning line, up to and including its win length, in a 5x5 grid.
       /// Then it collects unmarked cells that pass both reelLen checks and hold an item up to
       /// Number5, and writes itemData into one picked at random.
       /// </summary>
       void PutItemToEmptyLine(ISpinResult result, int itemData)
       {
           short[,] emptyReel = new short[5, 5];
           for (int iLine = 0; iLine < result.LineWins.Length; iLine++)
           {
               if (result.LineWins[iLine] != 0)
               {
                   int winLen = PandoraConst.PANDORA_LINE_POS_Y(result.LineWins[iLine]);
                   for (int j = 0; j <= winLen; j++)
                   {
                       int pos = Paylines[iLine][j];
                       emptyReel[pos, j] = 1;
                   }
               }
           }

           List<uint> listEmptyReel = new List<uint>();
           int[] reelLen = new int[] { 3, 4, 5, 4, 3 };

           for (int i = 0; i < emptyReel.GetUpperBound(0); i++)
           {
               for (int j = 0; j < reelLen[i]; j++)
               {
                   if (i < reelLen[j])
                   {
                       if (emptyReel[i, j] != 1)
                       {
                           if (result.Matrix[i, j] <= (int)PandoraItem.Number5)
                               listEmptyReel.Add((uint)((i << 16) | j));
                       }
                   }
               }
           }

           // The int overload of Range excludes its upper bound, so the result is a valid index
           // into the collected list.
           int nRand = UnityEngine.Random.Range(0, listEmptyReel.Count);
           short pUnnDataLen = (short)(listEmptyReel[nRand] >> 16);
           short pUnnDataType = (short)(listEmptyReel[nRand] & 0xFFFF);
           result.Matrix[pUnnDataLen, pUnnDataType] = (short)itemData;

       }

		protected override void ProcessMiniGame(ISpinResult result)
		{
           if (result.PayToken > 0)
           {
           }
		}
		protected override bool ProcessPrizePot(ISpinResult result)
		{
			return false;
		}


		 protected override void CalculatePayout(ISpinResult result)
		 {
		     base.CalculatePayout(result);
		 }

		 public override string Version
		 {
		     get { return "1"; }
		 }
	}
}
