/*
 * Bundles a reel index, a move style and an item count for Reel's roll calls.
 */
using UnityEngine;

public class LineParam
{
    public int idx;
    public int curIndex;
    public int moveType = 1;
    public int rollCount = 6;
}
