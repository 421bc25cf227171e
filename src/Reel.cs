/*
 * Rolls a reel's items one slot down and tweens each item to its new slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class Reel : MonoBehaviour
{
    public int idx;
    public ReelItem[] items;

    public void RollItems(LineParam param)
    {
        List<ReelItem> aList = new List<ReelItem>();
        int CurIdx = 0;
        int swipeCount = param.rollCount;
        // Rotates the array by one. With rollCount 6, items 1 to 5 become slots 0 to 4, and old
        // item 0 becomes slot 5, snapped to position 6 so it slides in from above. The new array
        // holds exactly rollCount items.
        for (int i = 1; i < param.rollCount; ++i)
        {
            aList.Add(items[i]);
            items[i].idx = CurIdx++;
        }
        aList.Add(items[0]);
        items[0].idx = CurIdx++;
        items[0].MoveTo (swipeCount++);

        items = aList.ToArray ();
        for (int i = 0; i < param.rollCount; ++i)
        {
            int tmpIndex = i;
            // Reels other than the one named by param.idx fall back from move type 3 to a plain
            // linear move.
            if (idx != param.idx && param.moveType == 3)
                items[tmpIndex].TweenMoveTo(tmpIndex, 2);
            else
                items[tmpIndex].TweenMoveTo(tmpIndex, param.moveType);
        }
    }

    public void UpAllItems(LineParam param)
    {
        for (int i = 0; i < param.rollCount; ++i)
        {
            int curIndex = i;
            // curIndex is a per-iteration copy, so each deferred lambda tweens its own item.
            StartCoroutine(Utilities.DelayAction(0, () =>items[curIndex].TweenMoveTo(curIndex, param.moveType)));
        }
    }

}
