/*
 * Draws one Int16 id at random from a pool built either from [id, weight] rows, where each id
 * repeats its weight divided by the weights' GCF, or from a plain int array taken as is. pick
 * chooses uniformly over the pool, so ids repeated more are drawn more often.
 */
using System;
using System.Collections.Generic;
namespace DALROVAN.Data
{
	internal class PandoraSlotPickPlay
	{
        public PandoraSlotPickPlay(List<PANDORA_WEIGHTED_ITEM> listItems)
        {
            int weightGCF = PandoraSlotLinePlay.GetWeightGCF(listItems);
            
            int i = 0;
            while (listItems[i].id != 0)
            {
                for (int j = 0; j < listItems[i].weight / weightGCF; j++)
                    _ids.Add(listItems[i].id);
                i++;
            }
        }
        public PandoraSlotPickPlay(Int16[,] items)
        {
            int weightGCF = PandoraSlotLinePlay.GetWeightGCF(items);
            for (int i = 0; items[i,0] != 0; i++)
            {
                for (int j = 0; j < items[i,1] / weightGCF; j++)
                    _ids.Add(items[i,0]);
                if (i == items.GetUpperBound(0)) break;
            }
        }
        public PandoraSlotPickPlay(int[] items)
        {
            for (int i = 0; i < items.Length; i++)
                _ids.Add((Int16)items[i]);
        }
        /// <summary>
        /// The pool must not be empty: Range(0, 0) returns 0, and _ids[0] would then throw.
        /// </summary>
        public Int16 pick()
        {
            return _ids[Random.Range(0, _ids.Count)];
        }

        private List<Int16> _ids = new List<Int16>();
	}
}
