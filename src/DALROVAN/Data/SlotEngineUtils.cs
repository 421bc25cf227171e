/*
 * Static array helpers for the slot engine, plus a picker that maps a token balance to an allowed
 * bet per line. The array helpers leave the contents of the passed arrays unchanged, so callers
 * must use what is returned.
 */
using UnityEngine;
using System;

namespace DALROVAN.Data
{
    class SlotEngineUtils
    {
        public SlotEngineUtils()
        {
        }

        public static int[] PushToArray(int valueToPush, int[] targetArray)
        {
            int[] tmpArray = new int[targetArray.Length + 1];

            for (int i = 0; i < targetArray.Length; i++)
            {
                tmpArray[i] = targetArray[i];
            }

            tmpArray[tmpArray.Length - 1] = valueToPush;
            targetArray = tmpArray;
            return tmpArray;
        }

        public static int ShiftIntArray(int[] sourceArray)
        {
            // Returns the first element and throws on an empty array.
            int valueToReturn = sourceArray[0];
            int[] tmpArray = new int[sourceArray.Length - 1];

            for (int i = 1; i < sourceArray.Length; i++)
                tmpArray[i - 1] = sourceArray[i];

            sourceArray = tmpArray;
            return valueToReturn;
        }

        public static T[] RemoveArrayElementAtIndex<T>(int index, T[] sourceArray) where T : class
        {
            // Builds a copy one element shorter that leaves out the element at index. An index
            // outside the array throws once the copy overflows.
            T[] tmpArray = new T[sourceArray.Length - 1];
            int j = 0;

            for (int i = 0; i < sourceArray.Length; i++)
            {
                if (i != index)
                    tmpArray[j++] = sourceArray[i];
            }

            return tmpArray;
        }

        public static T[] CopyArray<T>(T[] sourceArray) where T : class
        {
            T[] copiedArray = new T[sourceArray.Length];

            for (int i = 0; i < sourceArray.Length; i++)
                copiedArray[i] = sourceArray[i];

            return copiedArray;
        }

        public static IMiniGameResult[] PushMiniGameResultArray(IMiniGameResult valueToPush, IMiniGameResult[] targetMgArray)
        {
            IMiniGameResult[] returnArray = new IMiniGameResult[targetMgArray.Length + 1];

            for (int i = 0; i < targetMgArray.Length; i++)
                returnArray[i] = targetMgArray[i];

            returnArray[returnArray.Length - 1] = valueToPush;
            return returnArray;
        }

        /// <summary>
        /// Divides the balance by 400 and snaps the quotient to allowedBets, which must be
        /// ascending and non-empty. A quotient of 0 or 1 gives the smallest bet, and one at or
        /// above the largest gives the largest. Otherwise the nearer neighbor wins, and ties go to
        /// the higher one. With bets {5,10,20}, 4000 tokens give 10, while 6000 give 15, which is
        /// equally far from 10 and 20, so 20 is returned.
        /// </summary>
        public static int GetBetPerLineByTokenAmount(long tokenAmount, int[] allowedBets)
        {
            int betBaseAmount = (int)(tokenAmount / 400);

            if (betBaseAmount == 0 || betBaseAmount == 1)
                return allowedBets[0];

            //最大
            if (betBaseAmount >= allowedBets[allowedBets.Length - 1])
                return allowedBets[allowedBets.Length - 1];


            for (int i = 0; i < allowedBets.Length - 1; i++)
            {
                //用户拥有金额等于几种固有倍率
                if (betBaseAmount == allowedBets[i])
                    return allowedBets[i];

                //不等于固有倍率时，计算一个较匹配的
                if (betBaseAmount < allowedBets[i + 1] && betBaseAmount > allowedBets[i])
                {
                    int high = allowedBets[i + 1] - betBaseAmount;
                    int low = betBaseAmount - allowedBets[i];

                    if (Math.Min(high, low) == high)
                        return allowedBets[i + 1];
                    else
                        return allowedBets[i];
                }
            }
            // Reached for quotients below the smallest bet, for example 3 with bets {5,10,20}.
            return allowedBets[0];
        }
    }

}
