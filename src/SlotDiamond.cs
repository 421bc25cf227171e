/*
 * Drives a five-reel slot machine whose reels show 3, 4, 5, 4 and 3 rows: it builds the reel
 * objects, spins them on coroutine countdowns and writes the server result into each reel as it
 * nears its stop. Result cells with value 12 become stacked wilds, drawn as a figure head tile
 * with SIGN_WILD filler tiles that are hidden just before the reel stops. After a spin, winning
 * paylines are marked in _matrixLineData, and HighLightItems lights the marked tiles, darkens the
 * rest, then starts the payout. In free play, reels 1 and 3 get a fixed wild stack and stay out of
 * the roll until ExitFreeSpinGame clears them. Visible row r of a reel with n rows is always shown
 * by the item named ReelItem(n+2-r).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class SlotDiamond : SlotBase
{
    /// <summary>
    /// Tile types for the figure heads and filler of a wild stack; reel 3 uses WOMAN_WILD and the
    /// other reels MAN_WILD.
    /// </summary>
    public const int MAN_WILD = 16;
    public const int WOMAN_WILD = 15;
    public const int SIGN_WILD = 19;

    /// <summary>
    /// Per reel, the world positions of items 2 to 6, recorded once in InitArena and returned by
    /// ListLineData.
    /// </summary>
    List<List<Vector3>> _listLineData = new List<List<Vector3>>();
    /// <summary>
    /// Highlight marks indexed [row, reel]: -1 for rows a reel lacks, 0 unmarked, 1 on a winning
    /// line; ResetMatrix resets them each spin.
    /// </summary>
    short[,] _matrixLineData = new short[5, 5];
    /// <summary>
    /// Visible rows per reel; for example, reel 2 shows ReelItem07 down to ReelItem03, and every
    /// reel's lowest visible row is ReelItem03.
    /// </summary>
    short[] _arrayReelItems = new short[] { 3, 4, 5, 4, 3 };
    /// <summary>
    /// Flying wild copies made by OnFreePlay; while the list is non-empty, reels 1 and 3 are
    /// skipped when rolling.
    /// </summary>
    List<GameObject> _listFreeWildItem = new List<GameObject>();

    /// <summary>
    /// Starting strip per reel: InitArena and ResetReelData use the first number minus one as an
    /// item's tile type, and they read only the first ten entries of each reel.
    /// </summary>
    public static short[,,] reelsConfig = new short[,,] {
        { {  2, 1 },{ 3, 1 }, { 1, 1 }, { 4, 1 }, { 9, 1 }, { 2, 1 }, { 5, 1 }, { 1, 1 }, { 6, 1 }, { 1, 1 }, { 7, 1 } } ,
        { { 3, 1 }, { 2, 1 }, { 1, 1 }, { 7, 1 }, { 3, 1 }, { 5, 1 }, { 9, 1 }, { 2, 1 }, { 1, 1 }, { 4, 1 }, { 6, 1 } } ,
        { { 1, 1 }, { 4, 1 }, { 3, 1 }, { 9, 1 }, { 2, 1 }, { 1, 1 }, { 4, 1 }, { 6, 1 }, { 5, 1 }, { 2, 1 }, { 7, 1 } } ,
        { { 2, 1 }, { 9, 1 }, { 1, 1 }, { 6, 1 }, { 5, 1 }, { 3, 1 }, { 7, 1 }, { 4, 1 }, { 5, 1 }, { 2, 1 }, { 9, 1 } } ,
        { { 3, 1 }, { 1, 1 }, { 4, 1 }, { 9, 1 }, { 6, 1 }, { 5, 1 }, { 7, 1 }, { 4, 1 }, { 6, 1 }, { 3, 1 }, { 2, 1 } } ,
    };

    protected override void Awake()
    {
        base.Awake();
        _listLineData = new List<List<Vector3>>();
    }

    /* Initialize the arena. */
    protected override void InitArena()
    {
        // Scale applied to reel positions and scales, so cellSize is given in units before
        // scaling.
        const float fixNum = 320f;
        cellSize = new Vector3(0.488f, 0.276f, 0.5f);
        _reelTransformArray = new Transform[5];
        _reelArray = new Reel[5];
        // Vertical offsets in cells that put every reel's visible window at the same height: reel
        // 0's items 2 to 4 center at 3 cells, plus 1 gives 4; reel 1 centers at 3.5 plus 0.5; reel
        // 2 at 4 with no offset.
        float[] numArray = new float[] { 1f, 0.5f, 0f, 0.5f, 1f };
        Vector3[] vectorArray = new Vector3[5];
        for (int index = 0; index < vectorArray.Length; ++index)
        {
            ref Vector3 local = ref vectorArray[index];
            local = Vector3.up * (numArray[index] * this.cellSize.y);
        }
        for (int i = 0; i <= reelsConfig.GetUpperBound(0); i++)
        {
            GameObject reelObj = new GameObject();
            reelObj.transform.parent = _baseRoot.transform;
            Reel reel = reelObj.AddComponent<Reel>();
            reel.idx = i;
            Transform reelTransform = reelObj.transform;
            this._reelTransformArray[i] = reelTransform;
            // Example: before the multiplication by 320, reel 0 sits at (0, 0.276) and reel 2 at
            // (0.976, 0).
            reelTransform.localPosition = (float)i * Vector3.right * this.cellSize.x + vectorArray[i];
            reelTransform.localPosition *= fixNum;
            reelTransform.localScale = Vector3.one * fixNum;
            reelObj.name = "Reel" + (i + 1).ToString("00");

            // Ten items per reel, named ReelItem01 to ReelItem10 from bottom to top; the other
            // methods find items by these names.
            int maxCount = 10;
            reel.items = new ReelItem[maxCount];
            List<Vector3> listLine = new List<Vector3>();
            _listLineData.Add(listLine);
            for (int j = 0; j < maxCount; j++)
            {
                GameObject reelItemObj = MonoBehaviour.Instantiate(this.cellItemPrefab) as GameObject;
                reelItemObj.name = "ReelItem" + (j + 1).ToString("00");
                ReelItem reelItem = reelItemObj.GetComponent<ReelItem>();
                reelItem.height = this.cellSize.y;
                reelItem.SetTileType(reelsConfig[i, j, 0] - 1);
                reelItem.lineScript = reel;
                reel.items[j] = reelItem;

                reelItem.idx = j;
                Transform reelItemTransform = reelItemObj.transform;
                reelItemTransform.parent = reelTransform;
                reelItemTransform.localPosition = Vector3.up * (float)j * this.cellSize.y;
                reelItemTransform.localScale = this.cellScale;
                reelItemTransform.localRotation = Quaternion.identity;
                // Items 2 to 6 span the tallest visible window of five rows, so each reel records
                // five positions.
                if (j >= 2 && j <= 6)
                    listLine.Add(reelItemTransform.position);
            }
            reel.idx = i;
            this._reelArray[i] = reel;
        }

        this.ClearChoice();
    }

    /// <summary>
    /// Hides the visible SIGN_WILD filler of a reel just before it stops, leaving the head tile to
    /// cover those rows; ResetReelData shows them again on the next ReplaceIcon.
    /// </summary>
    void PreReelStopReplaceIcon(int reel)
    {
        Transform line = _reelTransformArray[reel];
        for (int i = 0; i < _arrayReelItems[reel]; i++)
        {
            string tileName = "ReelItem" + (i + 3).ToString("00");
            ReelItem curItem = line.FindChild(tileName).gameObject.GetComponent<ReelItem>();
            if (curItem != null && curItem.GetTileType() == SIGN_WILD)
                curItem.transform.gameObject.SetActive(false);
        }
    }

    void ReplaceIcon(Transform line, int reel, int curIdx)
    {
        if (_result == null)
            return;
        if (_result.Matrix == null)
            return;

        // Acts only on the step whose countdown equals the reel's top visible item, n + 2 (5, 6,
        // 7, 6, 5 for reels 0 to 4), so the result is written once while the reel still moves.
        if (_arrayReelItems[reel] + 2 != curIdx)
            return;

        // Puts back heads left above the window and unhides filler from the previous spin before
        // writing new tiles.
        ResetReelData(reel);

        int matchCount = 0;
        string itemName;
        ReelItem curItem;

        int wildType = SlotDiamond.MAN_WILD;
        if (reel == 3)
            wildType = SlotDiamond.WOMAN_WILD;

        // Walks rows top down, counting consecutive cells with value 12 in matchCount and writing
        // each row's item at ReelItem(curIdx - i).
        for (int i = 0; i < _arrayReelItems[reel]; i++)
        {
            int index = i;
            if (_result.Matrix[index, reel] == 12)
            {
                matchCount++;

                // A run that starts below the top row puts the figure on its first cell with sort
                // order 4.
                if (index != 0 && matchCount == 1)
                {
                    itemName = "ReelItem" + (curIdx - i).ToString("00");
                    curItem = line.FindChild(itemName).gameObject.GetComponent<ReelItem>();
                    if (curItem != null)
                    {
                        curItem.SetTileType(wildType);
                        curItem.SetSortingOrder(4);
                    }
                }
                else
                {
                    // A run of four is capped: its head goes on the run's first cell, curIdx + 3 -
                    // index, and counting restarts.
                    if (matchCount == 4)
                    {
                        itemName = "ReelItem" + (curIdx + 4 - index - 1).ToString("00");
                        curItem = line.FindChild(itemName).gameObject.GetComponent<ReelItem>();
                        if (curItem != null)
                        {
                            curItem.SetTileType(wildType);
                            curItem.SetSortingOrder(3);
                        }
                        matchCount = 0;
                    }

                    string itemName1 = "ReelItem" + (curIdx - i).ToString("00");
                    ReelItem curItem1 = line.FindChild(itemName1).gameObject.GetComponent<ReelItem>();
                    if (curItem1 != null)
                    {
                        curItem1.SetTileType(SlotDiamond.SIGN_WILD);
                        curItem1.SetSortingOrder(2);
                    }
                }
            }
            else
            {
                // A run has just ended, so its head goes at curIdx + 4 - matchCount. Example: reel
                // 2, curIdx 7, rows 0 and 1 are 12; they become SIGN_WILD at ReelItem07 and
                // ReelItem06, and the head lands on ReelItem09.
                if (matchCount != 0)
                {
                    itemName = "ReelItem" + (curIdx + 4 - matchCount).ToString("00");
                    curItem = line.FindChild(itemName).gameObject.GetComponent<ReelItem>();
                    if (curItem != null)
                    {
                        curItem.SetTileType(wildType);
                        curItem.SetSortingOrder(3);
                    }
                    matchCount = 0;
                }

                string itemName1 = "ReelItem" + (curIdx - i).ToString("00");
                ReelItem curItem1 = line.FindChild(itemName1).gameObject.GetComponent<ReelItem>();
                if (curItem1 != null)
                {
                    // Ordinary result values are one higher than the tile type, as in reelsConfig.
                    curItem1.SetTileType(_result.Matrix[index, reel] - 1);
                    curItem1.SetSortingOrder(2);
                }
            }
        }
        // A run that reaches the bottom gets its head above it too, as one that ends earlier does.
        if (matchCount != 0)
        {
            curItem = line.FindChild("ReelItem" + (curIdx + 4 - matchCount).ToString("00")).gameObject.GetComponent<ReelItem>();
            curItem.SetTileType(wildType);
            curItem.SetSortingOrder(3);
        }
    }

    /// <summary>
    /// Undoes the ReplaceIcon changes that outlast a spin: any of the three items above the window
    /// whose sort order is not 2 gets back its reelsConfig tile, and hidden visible items are shown
    /// again.
    /// </summary>
    void ResetReelData(int reel)
    {
        Transform line = _reelTransformArray[reel];
        for (int i = 0; i < 3; i++)
        {
            // For reel 2 this checks ReelItem08 to ReelItem10, where heads of runs of one to three
            // from the top row land; the name number minus one is the reelsConfig index.
            int index = _arrayReelItems[reel] + 3 + i;
            string tileName = "ReelItem" + index.ToString("00");
            ReelItem curItem = line.FindChild(tileName).gameObject.GetComponent<ReelItem>();
            if (curItem != null && curItem.GetSortingOrder() != 2)
            {
                curItem.SetTileType(SlotDiamond.reelsConfig[reel, index - 1, 0] - 1);
                curItem.SetSortingOrder(2);
            }
        }

        for (int i = 0; i < _arrayReelItems[reel]; i++)
        {
            string tileName = "ReelItem" + (3 + i).ToString("00");
            ReelItem curItem = line.FindChild(tileName).gameObject.GetComponent<ReelItem>();
            if (curItem != null)
            {
                if (!curItem.transform.gameObject.activeInHierarchy)
                    curItem.transform.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Countdown that calls callback1 with count while count is above 1, callback2 right after the
    /// call with 2, and callback3 when count is 1, waiting dTime between steps by starting a fresh
    /// coroutine.
    /// </summary>
    protected virtual IEnumerator RepeatLoop(float dTime, int count, System.Action<int> callback1, System.Action callback2, System.Action callback3)
    {
        // While no result has arrived, the countdown gains 20 steps each time it gets within six
        // of stopping, until a forced stop or 10 seconds after _startSpinTime; ReplaceIcon does
        // nothing until _result exists.
        if (!_isForceStop && _result == null && count <= 6 && Time.time < _startSpinTime + 10f)
            count += 20;

        // Example with count 10: callback1 runs for 10 down to 2, callback2 follows the call with
        // 2, and callback3 runs on the next step.
        if (count > 1) callback1(count);
        else callback3();


        if (--count > 0)
        {
            if (count == 1)
                callback2();
            yield return new WaitForSeconds(dTime);
            this.StartCoroutine(RepeatLoop(dTime, count, callback1, callback2, callback3));
        }
    }

    override protected void DoRollOnNetWork()
    {
        // Clears the highlight marks before any reel starts.
        ResetMatrix();

        // One LineParam is shared by all reels' callbacks, so each callback sets its fields right
        // before the SendMessage that reads them.
        LineParam param = new LineParam();
        param.rollCount = 10;

        Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "RollReel", false);

        int delayCount = 0;
        for (int i = 0; i < 5; i++)
        {
            // Copies the loop variable so each reel's lambdas keep their own index.
            int idx = i;
            // During free play the fixed reels 1 and 3 are not rolled.
            if (_listFreeWildItem.Count > 0 && idx % 2 == 1) // free wild
            {
                continue;
            }

            Transform line = _reelTransformArray[idx];
            param.curIndex = 0;

            // Each rolling reel counts ten steps more than the one before, so reels stop left to
            // right about 0.45 s apart at 0.045 s per step.
            delayCount += 10;
            int camCount = delayCount;
            this.StartCoroutine(RepeatLoop(0.045f, camCount, (int curIndex) =>
            {
                // The range 5 to 7 covers every reel's n + 2; ReplaceIcon checks the exact value.
                if (5 <= curIndex && curIndex <= 7)
                    this.ReplaceIcon(line, idx, curIndex);
                param.idx = idx;
                param.curIndex = curIndex;
                param.moveType = 2;
                line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);
            },
            () =>
            {
                this.PreReelStopReplaceIcon(idx);

                Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "ReelStop", false);
            },
                () =>
                {
                    param.idx = idx;
                    param.moveType = 3;
                    line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);
                    // Reel 4 is never skipped and starts with the longest countdown; its stop step
                    // ends the roll.
                    if (idx == 4)
                        OnRollOver();
                }));
        }
    }

    /// <summary>
    /// Same countdown as RepeatLoop, without waiting for the result.
    /// </summary>
    protected override IEnumerator RepeatAction(float dTime, int count, System.Action<int> callback1, System.Action callback2, System.Action callback3)
    {
        if (count > 1) callback1(count);
        else callback3();

        if (--count > 0)
        {
            if (count == 1) callback2();
            yield return new WaitForSeconds(dTime);
            this.StartCoroutine(RepeatAction(dTime, count, callback1, callback2, callback3));
        }
    }

    protected override IEnumerator DoRollFirstOnNetwork()
    {
        // Sends the lift step (moveType 1) to each reel that will roll, waits 0.365 s for it, then
        // starts the spin.
        yield return new WaitForEndOfFrame();

        LineParam param = new LineParam();
        param.moveType = 1;
        param.curIndex = 0;
        param.rollCount = 10;
        for (int i = 0; i < 5; i++)
        {
            int idx = i;
            if (_listFreeWildItem.Count > 0 && idx % 2 == 1) // free wild
            {
                continue;
            }
            Transform line = _reelTransformArray[i];
            line.SendMessage("UpAllItems", param, SendMessageOptions.DontRequireReceiver);
        }

        yield return new WaitForSeconds(0.365f);

        DoRollOnNetWork();
    }

    /// <summary>
    /// Example: reel 0 shows three rows, so rows 3 and 4 of its column become -1 and rows 0 to 2
    /// become 0.
    /// </summary>
    void ResetMatrix()
    {
        for (int i = 0; i <= _matrixLineData.GetUpperBound(0); ++i)
            for (int j = 0; j <= _matrixLineData.GetUpperBound(1); ++j)
                if (i >= this._arrayReelItems[j])
                    _matrixLineData[i, j] = -1;
                else
                    _matrixLineData[i, j] = 0;
    }

    public override System.Collections.Generic.List<System.Collections.Generic.List<UnityEngine.Vector3>> ListLineData
    {
        get
        {
            // Positions recorded by InitArena.
            return _listLineData;
        }
    }

    void LogMatrixLineData(string strTip = null)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i <= _matrixLineData.GetUpperBound(0); ++i)
        {
            StringBuilder sb1 = new StringBuilder();
            sb1.Append("[");
            for (int j = 0; j <= _matrixLineData.GetUpperBound(1); ++j)
                sb1.AppendFormat(" {0}", _matrixLineData[i, j]);
            sb1.Append(" ]");
            sb.AppendLine(sb1.ToString());
        }
        if (strTip != null)
            Debug.LogError(strTip);
    }

    override protected IEnumerator AnimationLineIcons()
    {
        // Marks every cell of each winning payline, from reel 0 across countMatch reels, taking
        // each reel's row from the payline.
        for (int i = 0; i < _result.LineWins.Length; i++)
        {
            if (_result.LineWins[i] == 0)
                continue;

            // left to right
            int countMatch = PandoraConst.PANDORA_LINE_POS_Y(_result.LineWins[i]) + 1;
            for (int x = 0; x < countMatch; x++)
            {
                int realY = _slotEngine.Paylines[i][x];
                _matrixLineData[realY, x] = 1;
                // A winning cell with value 12 marks the whole stack: every 12 in that reel's
                // column.
                if (_result.Matrix[realY, x] == 12)
                {
                    for (int y = _arrayReelItems[x] - 1; y >= 0; --y)
                    {
                        if (_result.Matrix[y, x] == 12)
                            _matrixLineData[y, x] = 1;
                    }
                }
            }
        }

        yield return this.StartCoroutine(HighLightItems());
    }

    override protected void ResumeLineTilesColor()
    {
        for (int reelIdx = 0; reelIdx < 5; reelIdx++)
        {
            Transform lineTrans = _reelTransformArray[reelIdx];
            for (int tileIdx = 0; tileIdx < _arrayReelItems[reelIdx]; tileIdx++)
            {
                string tileName = "ReelItem" + (3 + tileIdx).ToString("00");
                ReelItem tileItem = lineTrans.FindChild(tileName).gameObject.GetComponent<ReelItem>();
                if (tileItem != null)
                {
                    tileItem.ResumeSlotTileColor();
                    tileItem.ResumeSlotTileFluxayShader();
                }
            }
        }
    }

    IEnumerator HighLightItems()
    {
        yield return new WaitForEndOfFrame();

        Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "ShowChoice", false);

        // Rows map to items as in ReplaceIcon; marked tiles are lit, tiles marked 0 are darkened,
        // and -1 rows are never visited.
        for (int lineIdx = 0; lineIdx <= _matrixLineData.GetUpperBound(1); lineIdx++)
        {
            Transform lineTrans = _reelTransformArray[lineIdx];
            for (int tileIdx = 0; tileIdx < _arrayReelItems[lineIdx]; tileIdx++)
            {
                int tileId = _arrayReelItems[lineIdx] + 2 - tileIdx;
                string tileName = "ReelItem" + tileId.ToString("00");
                ReelItem tileItem = lineTrans.FindChild(tileName).gameObject.GetComponent<ReelItem>();
                if (_matrixLineData[tileIdx, lineIdx] > 0)
                {
                    // For a marked wild, the 12 cells directly below are set to 0, so the stack is
                    // lit once and its lower cells are darkened on later iterations.
                    if (tileItem.GetTileType() == SlotDiamond.SIGN_WILD || tileItem.GetTileType() == SlotDiamond.WOMAN_WILD || tileItem.GetTileType() == SlotDiamond.MAN_WILD)
                    {
                        for (int i = tileIdx + 1; i < this._arrayReelItems[lineIdx]; ++i)
                        {
                            if (this._result.Matrix[i, lineIdx] == 12)
                            {
                                this._matrixLineData[i, lineIdx] = 0;
                            }
                            else
                                break;
                        }
                        // A filler tile passes the highlight to the figure found above it.
                        if (tileItem.GetTileType() == SlotDiamond.SIGN_WILD)
                            tileItem = this.getRealReelItem(lineTrans, tileId) ?? tileItem; // real item
                    }
                    tileItem.ResumeSlotTileColor();
                    tileItem.ShowChoiceNoFx(1f, null);
                }
                else if (_matrixLineData[tileIdx, lineIdx] == 0)
                {
                    tileItem.SetSlotTileColorDarken2();
                }
            }
        }

        // Leaves the highlight on screen for 2.5 s before the payout.
        yield return new WaitForSeconds(2.5f);

        this.AnimationPayoutCoins();
    }

    /// <summary>
    /// Searches upward from the item above index to ReelItem10 and returns the first figure tile,
    /// or null.
    /// </summary>
    ReelItem getRealReelItem(Transform lineTrans, int index)
    {
        for (int i = index + 1; i <= 10; ++i)
        {
            string tileName = "ReelItem" + i.ToString("00");
            ReelItem curItem = lineTrans.FindChild(tileName).gameObject.GetComponent<ReelItem>();
            if (curItem.GetTileType() == MAN_WILD || curItem.GetTileType() == WOMAN_WILD)
            {
                return curItem;
            }
        }
        return null;
    }

    override public void OnFreePlay(int freeCount)
    {
        // Runs only when the given count matches the free play count and free play has not begun;
        // i takes 1 and 3.
        if (_freePlayData.freePlayCount == freeCount && !_freePlayData.isFreePlay)
            for (int i = 1; i < 5; i += 2)
            {
                // items[9] is the top item, so the copy starts above the window and flies down to
                // items[5].
                ReelItem reelItem = SlotBase.Inst._reelArray[i].items[9];
                int type = MAN_WILD;
                if (i == 3)
                    type = WOMAN_WILD;
                int ri = i;
                GameObject item = GameObject.Instantiate(SlotBase.Inst.ReelItemPrefab) as GameObject;
                item.transform.parent = reelItem.transform.parent;
                item.transform.localPosition = reelItem.transform.localPosition;
                item.transform.localScale = reelItem.transform.localScale;
                item.GetComponent<ReelItem>().SetTileType(type);
                // Order 6 keeps the flying copy above reel tiles during the move.
                item.GetComponent<ReelItem>().SetSortingOrder(6);
                this.StartCoroutine(this.BonusHotweenAnim(item, SlotBase.Inst._reelArray[i].items[5].transform, ri, type));
                this._listFreeWildItem.Add(item);
            }
    }

    /// <summary>
    /// Moves the copy to transDest over one second, then writes a four-cell stack into the reel:
    /// the figure on items[5], the top visible row of a four-row reel, filler on items 4 to 2, then
    /// hides the filler.
    /// </summary>
    IEnumerator BonusHotweenAnim(GameObject go, Transform transDest, int index, int type)
    {
        go.SetActive(true);
        Vector3[] path = new Vector3[] { go.transform.position, transDest.position };
        iTween.MoveTo(go, iTween.Hash("position", go.transform.position, "path", path, "time", 1f, "easetype", iTween.EaseType.easeInOutSine));

        yield return new WaitForSeconds(1f);

        ReelItem reelItem = SlotBase.Inst._reelArray[index].items[5];
        reelItem.SetTileType(type);
        reelItem.SetSortingOrder(7);
        SlotBase.Inst._reelArray[index].items[4].SetTileType(SlotDiamond.SIGN_WILD);
        SlotBase.Inst._reelArray[index].items[3].SetTileType(SlotDiamond.SIGN_WILD);
        SlotBase.Inst._reelArray[index].items[2].SetTileType(SlotDiamond.SIGN_WILD);
        // Random.Range with ints excludes the upper bound, so these get tile types 1 to 5.
        SlotBase.Inst._reelArray[index].items[6].SetTileType(UnityEngine.Random.Range(1, 6));
        SlotBase.Inst._reelArray[index].items[7].SetTileType(UnityEngine.Random.Range(1, 6));
        SlotBase.Inst._reelArray[index].items[8].SetTileType(UnityEngine.Random.Range(1, 6));
        this.PreReelStopReplaceIcon(index);

        // The reel's own items[5] now shows the figure, so the copy is hidden; it stays in
        // _listFreeWildItem to keep reels 1 and 3 out of the roll.
        go.SetActive(false);
    }

    public override void ExitFreeSpinGame()
    {
        foreach (var item in this._listFreeWildItem)
        {
            if (item != null)
                GameObject.DestroyObject(item);
        }
        // Emptying the list lets reels 1 and 3 roll again.
        this._listFreeWildItem.Clear();

        base.ExitFreeSpinGame();
    }

    override protected float getDrawLineDelayTime()
    {
        float delay = 0f;
        // The 2.2 s delay applies outside free play or when lines paid; a losing free spin gets 0.
        if (!_freePlayData.isFreePlay || _result.TotalLinePayout > 0)
            delay += 2.2f;

        return delay;
    }
}
