/*
 * Runs one line-based slot round on a grid of Int16 icon codes whose low byte is the icon id and
 * whose high byte is a multiplier. The constructor expands each reel's [id, weight] rows into a
 * strip where each id repeats weight divided by that reel's weight GCF times, and it copies the
 * pay lines and pay table into lists. spin fills the grid through GenerateMatrix, counts ids 10
 * and 11 across it, then scores the first betLines pay lines from left to right. CalcLinePayout
 * scores an already filled grid the same way without that counting. All randomness comes from the
 * local Random.Range, which returns values in [min, max).
 */
using System;
using System.Collections.Generic;

namespace DALROVAN.Data
{
	internal class PandoraSlotLinePlay
	{
        /// <summary>
        /// When true, spin counts id 11 only as a run from the left of a pay line; when false, it
        /// counts every id 11 cell in the grid.
        /// </summary>
        private bool _bonusMustOnActivePayLine;
        /// <summary>
        /// reelsConfig is [reel, row, {id, weight}], and rows with id 0 are skipped. Rows (1,20),
        /// (2,30), (3,10) have a GCF of 10, so the strip is 1,1,2,2,2,3, six entries with the same
        /// odds as sixty. Each reel needs at least one nonzero row, because listIcon[0] is read
        /// next.
        /// </summary>
        public PandoraSlotLinePlay(
            Int16[,,] reelsConfig,
            int[,] payTableConfig,
            int[,] payLinesConfig,            
            bool dontShuffle = true,
            bool bonusMustOnActivePayLine = true, int bonusMin = 3)
        {
			_bonusMustOnActivePayLine = bonusMustOnActivePayLine;
			_bonusMin = bonusMin;
            _reels.Clear();
            List<PANDORA_WEIGHTED_ITEM> listIcon = new List<PANDORA_WEIGHTED_ITEM>();
            for (int i = 0; i <= reelsConfig.GetUpperBound(0); i++)
            {
                listIcon.Clear();
                List<Int16> reelItem = new List<Int16>();
                for (int j = 0; j <= reelsConfig.GetUpperBound(1); j++)
                {
                    if (reelsConfig[i, j, 0] != 0) {
                        PANDORA_WEIGHTED_ITEM item = default(PANDORA_WEIGHTED_ITEM);
                        item.id = reelsConfig[i, j, 0];
                        item.weight = reelsConfig[i, j, 1];
                        listIcon.Add(item);
                    }
                }
                int weightGCF = GetWeightGCF(listIcon);
                int index = 0;
                while (listIcon[index].id != 0)
                {
                    for (int j = 0; j < listIcon[index].weight / weightGCF; j++)
                        reelItem.Add(listIcon[index].id);
                    if (index + 1 == listIcon.Count) break;
                    index++;
                }
                _reels.Add(reelItem);
                // Shuffling happens only when dontShuffle is false; otherwise each strip keeps its
                // config order.
                if (!dontShuffle) shuffle(_reels[i]);
            }
            
            _payLines.Clear();
            for (int i = 0; i <= payLinesConfig.GetUpperBound(0); i++)
            {
                List<int> item = new List<int>();
                for (int j = 0; j <= payLinesConfig.GetUpperBound(1); j++)
                {
                    item.Add(payLinesConfig[i, j]);
                }
                _payLines.Add(item);
            }
            _payTable.Clear();
			// Rows are indexed by icon id minus one for ids 1 to 8, with row 8 serving ids 9 and
			// 12; the column is the run length minus one.
			for (int i = 0; i <= payTableConfig.GetUpperBound(0); i++)
			{
				List<int> item = new List<int>();
				for (int j = 0; j <= payTableConfig.GetUpperBound(1); j++)
				{
					item.Add(payTableConfig[i, j]);
				}
				_payTable.Add(item);
			}
		}

        /// <summary>
        /// Low byte of the code: 0x030C gives id 12.
        /// </summary>
        public static int PANDORA_ICON_GET_ID(Int16 x)
        {
            return x & 0xFF;
        }

        /// <summary>
        /// High byte of the code: 0x030C gives multiplier 3, and 0 means the cell carries no
        /// multiplier.
        /// </summary>
        public static int PANDORA_ICON_GET_MULTIPLIER(Int16 x)
        {
            return (x & 0xFF00) >> 8;
        }

        /// <summary>
        /// Euclid's algorithm: GetGCF(60, 40) steps to (40, 20), then (20, 0), and returns 20.
        /// </summary>
        public static int GetGCF(int a,int b)
        {
            while (b != 0)
            {
                int t = b;
                b = a % b;
                a = t;
            }
            return a;
        }

        /// <summary>
        /// Starts from the first weight and folds GCF over the nonzero weights, stopping at the
        /// first id 0 or at the end of the list; an empty list throws on listItems[0].
        /// </summary>
        public static int GetWeightGCF(List<PANDORA_WEIGHTED_ITEM> listItems)
        {
            int weightGCF = listItems[0].weight;
            int index = 0;
            while (listItems[index].id != 0)
            {
                if (listItems[index].weight != 0)
                    weightGCF = GetGCF(weightGCF, listItems[index].weight);
                if (index + 1 == listItems.Count) break;
                index++;
            }
            return weightGCF;
        }

        /// <summary>
        /// The same fold over [id, weight] rows, stopping at the first id-0 row or at the last row.
        /// </summary>
        public static int GetWeightGCF(Int16[,] items)
        {
            int weightGCF = items[0, 1];
            for (int i = 0; items[i, 0] != 0; i++)
            {
                if (items[i, 1] != 0)
                    weightGCF = GetGCF(weightGCF, items[i, 1]);
                if (i == items.GetUpperBound(0)) break;
            }
            return weightGCF;
        }

		/// <summary>
		/// Rebuilds the lines from the first lineCount config rows, capped at the number of rows.
		/// Negative cells are dropped, so rows can be padded with -1, and a row left empty is not
		/// stored. _activeLine keeps the capped count even when rows were skipped, so it can exceed
		/// the number of stored lines.
		/// </summary>
		public void ResetPayLine(int[,] payLinesConfig,int lineCount)
		{
			_payLines.Clear();
			if (lineCount > (payLinesConfig.GetUpperBound(0) + 1))
				lineCount = payLinesConfig.GetUpperBound(0) + 1;
			
			for (int i = 0; i < lineCount; i++)
			{
				List<int> item = new List<int>();
				for (int j = 0; j <= payLinesConfig.GetUpperBound(1); j++)
				{
				    if(payLinesConfig[i,j] >= 0)
					    item.Add(payLinesConfig[i,j]);
				}                
                if (item.Count > 0)
                {
                    _payLines.Add(item);
                }
			}
			_activeLine = lineCount;
		}

        /// <summary>
        /// Unlike the constructor this ignores weights: each row with a positive id appears once,
        /// and the strips are shuffled by default.
        /// </summary>
        public void ResetReelConfig(
            Int16[,,] reelsConfig,
            bool dontShuffle = false)
        {
            _reels.Clear();
            for (int i = 0; i <= reelsConfig.GetUpperBound(0); i++)
            {
                List<Int16> reelItem = new List<Int16>();
                for (int j = 0; j <= reelsConfig.GetUpperBound(1); j++)
                {
                 	if (reelsConfig[i, j, 0] > 0)
                    	reelItem.Add(reelsConfig[i, j, 0]);
                }
                _reels.Add(reelItem);
                if (!dontShuffle) shuffle(_reels[i]);
            }
        }

		public int ActiveLine
		{
			get { return _activeLine; }
		}

        /// <summary>
        /// Fills matrix[row, reel]. With cw false, each reel picks a random stop and writes the
        /// icon above it to row 0, the stop itself to row 1 and the icon below to row 2, with any
        /// further rows continuing downward and wrapping at the strip ends. For example, a strip of
        /// 6 that stops at 0 gives indices 5, 0, 1.
        /// </summary>
        private void GenerateMatrix(int betLines, Int16[,] matrix,bool cw)
        {
            // This path places one code, 4, 5 or 6 with equal odds from Range(0, 30), on a random
            // line among the first betLines across five reels. Each reel uses the first strip
            // position holding that exact code, or position 0 if the code is absent, and the next
            // two positions fill the other rows modulo 3, so only a three-row grid is written.
            if (cw)
            {
                List<int> payline = _payLines[Random.Range(0, betLines)];
                int finalDrop = 4;
                int selCW = Random.Range(0, 30);
                if (selCW >= 10 && selCW < 20)
                    finalDrop = 5;
                else if (selCW >= 20 && selCW < 30)
                    finalDrop = 6;
                for (int i = 0; i < 5; i++)
                {
                    int index = 0;
                    for (int j = 0; j < _reels[i].Count; j++)
                    {
                        if (_reels[i][j] == finalDrop)
                        {
                            index = j;
                            break;
                        }
                    }
                    matrix[payline[i], i] = _reels[i][index];
                    matrix[(payline[i] + 1) % 3, i] = _reels[i][(index + 1) % _reels[i].Count];
                    matrix[(payline[i] + 2) % 3, i] = _reels[i][(index + 2) % _reels[i].Count];
                    
                }
                return;
            }

            int index_iter;
            for (index_iter = 0; index_iter < _reels.Count; index_iter++)
            {
                int index = Random.Range(0, _reels[index_iter].Count);
                int indexUp = index - 1;
                int indexDown = index + 1;
                if (indexUp == -1) indexUp = _reels[index_iter].Count - 1;
                if (indexDown == _reels[index_iter].Count) indexDown = 0;
                matrix[0, index_iter] = _reels[index_iter][indexUp];
                matrix[1, index_iter] = _reels[index_iter][index];
                matrix[2, index_iter] = _reels[index_iter][indexDown];
                
                for (int j = 3; j <= matrix.GetUpperBound(0); j++)
                {
                    indexDown++;
                    if (indexDown == _reels[index_iter].Count) indexDown = 0;
                    matrix[j,index_iter] = _reels[index_iter][indexDown];
                }
            }
        }

        /// <summary>
        /// Clears all of lineWins, then scores each of the first betLines lines. A run extends on
        /// an equal code, or on id 12 after an id from 1 to 8 (multiplying by its high byte), and a
        /// leading id-12 run takes the first id from 1 to 8 after it. For example, 12(x2),3,3,5
        /// gives firstIcon 3, combine 3 and multiplier 2, paying _payTable[2][2] * 2.
        /// </summary>
        public void CalcLinePayout(
            int betLines,
            Int16[,] matrix,
            System.Int64[] lineWins)
        {
            for (int i = 0; i < lineWins.Length; i++) lineWins[i] = 0;
            for (int i = 0; i < betLines; i++)
            {
                List<int> currentPayLine = _payLines[i];
                Int16 firstIcon = 0;
                int combine = 0;
                int multiplier = 1;
                int j;
                Int16 v;
                for (j = 0; j < 5; j++, combine++)
                {
                    v = matrix[currentPayLine[j], j];
                    if (firstIcon == 0)
                    {
                        firstIcon = v;
                        if (PANDORA_ICON_GET_ID(v) == 12 && PANDORA_ICON_GET_MULTIPLIER(v) != 0)
                            multiplier *= PANDORA_ICON_GET_MULTIPLIER(v);
                        continue;
                    }
                    if (PANDORA_ICON_GET_ID(firstIcon) == 12)
                    {
                        if (PANDORA_ICON_GET_ID(v) == 12)
                        {
                            if (PANDORA_ICON_GET_MULTIPLIER(v) != 0)
                                multiplier *= PANDORA_ICON_GET_MULTIPLIER(v);
                            continue;
                        }
                        if (PANDORA_ICON_GET_ID(v) >= 1 && PANDORA_ICON_GET_ID(v) <= 8)
                        {
                            firstIcon = v;
                            continue;
                        }
                    }

                    else if (PANDORA_ICON_GET_ID(firstIcon) >= 1 && PANDORA_ICON_GET_ID(firstIcon) <= 8)
                    {
                        if (firstIcon == v)
                        {
                            continue;
                        }
                        if (PANDORA_ICON_GET_ID(v) == 12)
                        {
                            if (PANDORA_ICON_GET_MULTIPLIER(v) != 0)
                                multiplier *= PANDORA_ICON_GET_MULTIPLIER(v);
                            continue;
                        }
                    }
                    else if (firstIcon == v) {
                        continue;
                    }
                    break;
                }
                int line = 0;
                int countSymbol = combine - 1;
                if (PANDORA_ICON_GET_ID(firstIcon) >= 1 && PANDORA_ICON_GET_ID(firstIcon) <= 8)
                {
                    line = PANDORA_ICON_GET_ID(firstIcon) - 1;
                    lineWins[i] = _payTable[line][countSymbol] * multiplier;
                }
                else if (PANDORA_ICON_GET_ID(firstIcon) == 9)
                {
                    // An id-9 run pays row 8 only when it is at least _bonusMin long.
                    if (combine >= _bonusMin)
                    {
                        line = 8;
                        lineWins[i] = _payTable[line][countSymbol] * multiplier;
                    }
                }
                else if (PANDORA_ICON_GET_ID(firstIcon) == 12)
                {
                    // A line of id 12 alone pays row 8 only when it fills all five reels.
                    if (combine == 5)
                    {
                        line = 8;
                        lineWins[i] = _payTable[line][countSymbol] * multiplier;
                    }
                }
                // A nonzero win is packed with the pay-table row and count through PandoraConst; a
                // zero win stays 0.
                if (lineWins[i] != 0)
                    lineWins[i] = PandoraConst.PANDORA_LINE_SET_COMBINE_POS(line, countSymbol, lineWins[i]);
            }
        }
        
        /// <summary>
        /// Fills the grid, zeroes lineWins and the ref counters, then counts id 10 cells across
        /// every row of the five reel columns into scatters, adding id 11 cells to bonuses only
        /// when _bonusMustOnActivePayLine is false. The line loop then matches CalcLinePayout, with
        /// ids 11 never paying a line win.
        /// </summary>
        public void spin(int betLines, Int16[,] matrix, System.Int64[] lineWins,ref int scatters,ref int bonuses,ref int bonusLine, bool cw = false)
        {
            GenerateMatrix(betLines, matrix,cw);
            for (int i = 0; i < lineWins.Length; i++) lineWins[i] = 0;
            scatters = 0;
            bonuses = 0;
            bonusLine = 0;
            for (int j = 0; j <= matrix.GetUpperBound(0); j++) {
                for (int i = 0; i < 5; i++) {
                    if (PANDORA_ICON_GET_ID(matrix[j, i]) == 10)
                        scatters = scatters + 1;
					if (!_bonusMustOnActivePayLine && PANDORA_ICON_GET_ID(matrix[j, i]) == 11)
						bonuses = bonuses + 1;
                }
            }
			
            for (int i = 0; i < betLines; i++)
            {
                List<int> currentPayLine = _payLines[i];
                Int16 firstIcon = 0;
                int combine = 0;
                int multiplier = 1;
                int j;
                Int16 v;
                for (j = 0; j < 5; j++,combine++)
                {
                    v = matrix[currentPayLine[j],j];
                    if (firstIcon == 0)
                    {
                        firstIcon = v;
                        if (PANDORA_ICON_GET_ID(v) == 12 && PANDORA_ICON_GET_MULTIPLIER(v) != 0)
                            multiplier *= PANDORA_ICON_GET_MULTIPLIER(v);
                        continue;
                    }
                    if (PANDORA_ICON_GET_ID(firstIcon) == 12)
                    {
                        if (PANDORA_ICON_GET_ID(v) == 12)
                        {
                            if (PANDORA_ICON_GET_MULTIPLIER(v) != 0)
                                multiplier *= PANDORA_ICON_GET_MULTIPLIER(v);
                            continue;
                        }
                        if (PANDORA_ICON_GET_ID(v) >= 1 && PANDORA_ICON_GET_ID(v) <= 8)
                        {
                            firstIcon = v;
                            continue;
                        }
                    }

                    else if (PANDORA_ICON_GET_ID(firstIcon) >= 1 && PANDORA_ICON_GET_ID(firstIcon) <= 8)
                    {
						if (firstIcon == v)
						{
						    continue;
						}
						if (PANDORA_ICON_GET_ID(v) == 12)
						{
						    if (PANDORA_ICON_GET_MULTIPLIER(v) != 0)
						        multiplier *= PANDORA_ICON_GET_MULTIPLIER(v);
						    continue;
						}
                    }
                    else if (firstIcon == v) {
                        continue;
                    }
                    break;
                }
                int line = 0;
                int countSymbol = combine - 1;
                if (PANDORA_ICON_GET_ID(firstIcon) >= 1 && PANDORA_ICON_GET_ID(firstIcon) <= 8)
                {
                    line = PANDORA_ICON_GET_ID(firstIcon) - 1;
                    lineWins[i] = _payTable[line][countSymbol] * multiplier;
                }
				else if (_bonusMustOnActivePayLine && PANDORA_ICON_GET_ID(firstIcon) == 11)
				{
					if (combine >= _bonusMin && combine > bonuses)
					{
						bonuses = combine;
						bonusLine = i;
					}
				} 
                else if (PANDORA_ICON_GET_ID(firstIcon) == 9)
                {
                    if (combine >= _bonusMin)
                    {
                        line = 8;
                        lineWins[i] = _payTable[line][countSymbol] * multiplier;
                    }
                }
                else if (PANDORA_ICON_GET_ID(firstIcon) == 12)
                {
                    if (combine == 5)
                    {
                        line = 8;
                        lineWins[i] = _payTable[line][countSymbol] * multiplier;
                    }
                }
                if (lineWins[i] != 0)
                    lineWins[i] = PandoraConst.PANDORA_LINE_SET_COMBINE_POS(line, countSymbol, lineWins[i]);
            }
        }

        /// <summary>
        /// Fisher–Yates: position i swaps with a random position from i to the end, so every order
        /// has the same chance. The indices are Int16, so a reel must stay under 32768 entries.
        /// </summary>
        private void shuffle(List<Int16> reel)
        {
            Int16 i, j;
            for (i = 0;i < reel.Count; i++)
            {
                j = (Int16)(i + Random.Range(0, reel.Count - i));
                Int16 temp = reel[i];
                reel[i] = reel[j];
                reel[j] = temp;
            }
        }
		
        private List<List<Int16>> _reels = new List<List<Int16>>();
        private List<List<int>> _payLines = new List<List<int>>();
        private List<List<int>> _payTable = new List<List<int>>();
        private int _bonusMin = 3;
        private int _activeLine = 15;
	}
}
