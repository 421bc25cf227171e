/*
 * Lays out and drives a five-reel slot whose reels sit at staggered heights. InitArena builds ten
 * tiles per reel and records the world positions of tiles 2–6 of each reel. DoRollFirstOnNetwork
 * lifts every reel, then starts one RepeatLoop per reel that steps its tiles by RollItems
 * messages. Each loop swaps in result symbols near the stop, and the one for reel 4 calls
 * OnRollOver. After a win, AnimationLineIcons marks the winning cells and HighLightItems lights
 * them and darkens the rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//卷轴行列生成配置
public class SlotWitch : SlotBase 
{
    /// <summary>
    /// InitArena reads only the first value of the first ten pairs per reel, minus one, as the tile
    /// type.
    /// </summary>
    public static short[,,] reelsConfig = new short[,,]{
        //count:5,11
        {//1
            {2,1},{3,1},{1,1},{4,1},{9,1},{2,1},{5,1},{1,1},{6,1},{1,1},{7,1}        
        },
        {//2
            {3,1},{2,1},{1,1},{7,1},{3,1},{5,1},{9,1},{2,1},{1,1},{4,1},{6,1}
        },
        {//3
            {1,1},{4,1},{3,1},{9,1},{2,1},{1,1},{4,1},{6,1},{5,1},{2,1},{7,1}
        },
        {//4
            {2,1},{9,1},{1,1},{6,1},{5,1},{3,1},{7,1},{4,1},{5,1},{2,1},{9,1}
        },
        {//5
            {3,1},{1,1},{4,1},{9,1},{6,1},{5,1},{7,1},{4,1},{6,1},{3,1},{2,1}
        },
        
    };

#region Method

    private List<List<Vector3>>  _listLineData = new List<List<Vector3>>();
    protected override void Awake()
    {
        base.Awake();
        _listLineData = new List<List<Vector3>>(); 
    }
    //初始化卷轴行列图标
    protected override void InitArena()
    {
        cellSize = new Vector3(488f / 1000f, 276f / 1000f, 1f * 5 / 10);
        _reelTransformArray = new Transform[5];
        _reelArray = new Reel[5];
        // Outer reels sit one cell height up and reels 1 and 3 half a cell. Position and scale are
        // then multiplied by 320, so reel 0 sits at (0, 88.32) and reel 2 at (312.32, 0).
        float[] reelYarray = { 1f,0.5f,0f,0.5f,1f};
        Vector3 [] localReelPos = new Vector3[5];

        for(int i = 0 ;i < localReelPos.Length; i ++)
        {
            localReelPos[i] = Vector3.up * (reelYarray[i] * cellSize.y);
        }
        

        for (var a = 0; a <= reelsConfig.GetUpperBound(0); a++)
        {
            GameObject line = new GameObject();
            line.transform.parent = _baseRoot.transform;
            Reel reel = line.AddComponent<Reel>();
            reel.idx = a;

            Transform lineTrans = line.transform;
            _reelTransformArray[a] = lineTrans;
            lineTrans.localPosition = (float)a * Vector3.right * cellSize.x + localReelPos[a];
            lineTrans.localPosition = lineTrans.localPosition * 320;//*定位放大
            lineTrans.localScale = Vector3.one * 320;
            line.name = "Reel" + (a + 1).ToString("00");
            int count = 10;
            reel.items = new ReelItem[count];
            List<Vector3> myOneReelPos = new List<Vector3> ();
            // Positions are kept per reel here, in tile order, not per payline as in
            // SlotLineManager.
            _listLineData.Add(myOneReelPos);

            for (int j = 0; j < count; j++)
            {
                GameObject slotItem = Instantiate(cellItemPrefab) as GameObject;
                slotItem.name = "ReelItem" + (j + 1).ToString("00");
                ReelItem slotIcon = slotItem.GetComponent<ReelItem>();
                slotIcon.height = cellSize.y;
                slotIcon.SetTileType(reelsConfig[a, j, 0] - 1);
                slotIcon.lineScript = reel;
                reel.items[j] = slotIcon;
                slotIcon.idx = j;
                
                Transform iconTrans = slotItem.transform;
                iconTrans.parent = lineTrans;
                
                iconTrans.localPosition = Vector3.up * j * cellSize.y;
                if ( j >= 2 && j <= 6)
                myOneReelPos.Add(iconTrans.position);
                iconTrans.localScale = cellScale;
                iconTrans.localRotation = Quaternion.identity;
            }


            reel.idx = a;
            _reelArray[a] = reel;
        }

        ClearChoice();
    }


#region for line effect

    /// <summary>
    /// Holds 1 at [reel, row] where a win passes. _arrayReelItems holds each reel's cell count, and
    /// row r of reel k is tile ReelItem(count + 2 − r), so reel 0 rows 0–4 are ReelItem05 down to
    /// ReelItem01.
    /// </summary>
    private short[,] _matrixLineData = new short[5,5];
    
    //前2 后2 无图标 只跳转后中间3个  
    private short[] _arrayReelItems = new short[]{3,4,5,4,3};

    /// <summary>
    /// 当中奖的卷轴会变图标，最后显示中奖图标
    /// </summary>
    /// <param name="line"></param>
    /// <param name="reel"></param>
    /// <param name="curIdx"></param>
    private void ReplaceIcon(Transform line ,int reel, int curIdx)
    {
        // Acts only at step count + 2 (5, 6, 7, 6, 5 for reels 0–4) and once a result matrix
        // exists. Example: reel 0 at step 5 sets ReelItem05, 04 and 03 from Matrix[0..2, 0].
        int num = _arrayReelItems[reel];
        if (num + 2 != curIdx)
        {
            return;
        }
        if (_result == null)
        {
            return;
        }
        if (_result.Matrix == null)
        {
            return;
        }
        for (int j = 0; j < num; ++j )
        {
            int offset = j;
            string tileName = "ReelItem" + ((curIdx - offset)).ToString("00");
            ReelItem tileItem = line.FindChild(tileName).gameObject.GetComponent<ReelItem>();
            if (tileItem != null)
            {
                tileItem.SetTileType(_result.Matrix[offset, reel] - 1);
                tileItem.SetSortingOrder(2);
            }
        }
    }

    protected virtual IEnumerator RepeatLoop(float dTime, int count, System.Action<int> callback1, System.Action callback2, System.Action callback3){
        
        // While no result has arrived, the spin is not force-stopped and under 10 s have passed, a
        // count of 6 or less gains 20, so the reel keeps turning.
        if(_isForceStop == false && _result == null && count <= 6 && Time.time < (_startSpinTime + 10f))
            count += 20;
        
        // Count 10 yields callback1(10) … callback1(2), then callback2 at count 1, and callback3
        // one dTime later.
        if(count > 1)
            callback1(count);
        else
            callback3();
        
        if (--count > 0)
        {
            if (count == 1)
                callback2();

            yield return new WaitForSeconds(dTime);

            StartCoroutine(RepeatLoop(dTime, count, callback1, callback2, callback3));
        }
    }

    //从网络数据开始滚动卷轴
    protected override void DoRollOnNetWork(){
        // One LineParam serves all reels; each callback sets its fields just before SendMessage,
        // which runs the receiver at once, so each reel reads its own values.
        LineParam param = new LineParam();
        param.rollCount = 10;

        Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "RollReel", false);
        
        //reel 0
        int num = 0;
        for(int i = 0; i < 5; i ++)
        {
            // The copy gives each closure its own reel index.
            int idx          = i;
            Transform line   = _reelTransformArray[idx];
            param.curIndex   = 0;
            
            // Counts 10 to 50 stop the reels left to right, about 0.4 s apart at 0.04 s per step.
            num += 10;
            int count        = num;
            StartCoroutine(RepeatLoop(0.04f, count,(curIndex) => {
                //根据情况替换图标

                if ( curIndex <= 7 && curIndex >= 5)
                ReplaceIcon(line,idx,curIndex);
                    
                param.idx       = idx;
                param.curIndex  = curIndex;
                param.moveType  = 2;
                line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);
            }, ()=>Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "ReelStop", false)
            ,()=>{
                    
                    param.idx      = idx;
                    param.moveType = 3;
                    line.SendMessage("RollItems", param, SendMessageOptions.DontRequireReceiver);
                    if(idx == 4)
                        OnRollOver();
                }));
        }
    }
    /// <summary>
    /// Same stepping as RepeatLoop, without the wait-for-result extension.
    /// </summary>
    protected override IEnumerator RepeatAction(float dTime, int count, System.Action<int> callback1, System.Action callback2, System.Action callback3){
        if(count > 1)
            callback1(count);
        else
            callback3();
        
        if (--count > 0)
        {
            if (count == 1)
                callback2();
            
            yield return new WaitForSeconds(dTime);
            
            StartCoroutine(RepeatAction(dTime, count, callback1, callback2, callback3));
        }
    }

    //滚动前拉取跳转数据开始滚动卷轴
    protected override IEnumerator DoRollFirstOnNetwork()
    {
        yield return new WaitForEndOfFrame();
        LineParam param = new LineParam();
        param.moveType = (int)SlotMoveType.UP;
        param.curIndex = 0;
        param.rollCount = 10;

        for(int i = 0; i < 5; i ++)
        {
            int idx          = i;
            Transform line   = _reelTransformArray[idx];
            line.SendMessage("UpAllItems", param, SendMessageOptions.DontRequireReceiver);
        }

        yield return new WaitForSeconds(0.365f);
        DoRollOnNetWork();
    }

    //动画表现高亮图标0 - 5
    protected override IEnumerator AnimationLineIcons()
    {
        // Cleared first so marks from the previous win do not stay lit.
        for(int i = 0; i <= _matrixLineData.GetUpperBound(0); ++i)
            for (int j = 0; j <= _matrixLineData.GetUpperBound(1); ++j)
            {
                _matrixLineData[i,j] = 0;
            }
        
        for(int i = 0 ;i < _result.LineWins.Length; i ++)
        {
            if (_result.LineWins[i] != 0)
            {
                // upY is one more than PANDORA_LINE_POS_Y of the win, and the payline value for
                // reel k picks the row, so upY must be at most 5 and rows 0–4.
                int upY =  PandoraConst.PANDORA_LINE_POS_Y(_result.LineWins[i]) + 1;
                for(int k = 0; k < upY; ++ k)
                {
                    int lineBit = 0;
                    lineBit = _slotEngine.Paylines[i][k];
                    _matrixLineData[k ,lineBit] = 1;
                }
            }
        }

        yield return StartCoroutine(HighLightItems());
    }

    /// <summary>
    /// Uses the same count + 2 − row naming as HighLightItems.
    /// </summary>
    protected override void ResumeLineTilesColor()
    {
        for (int j = 0; j < 5; j++)
        {
            
            Transform lineTrans = _reelTransformArray[j];
            int num = _arrayReelItems[j];
            for (int i = 0; i <= _matrixLineData.GetUpperBound(1); ++ i)
            {
                string tileName = "ReelItem" + (num + 2 - i).ToString("00");
                ReelItem tileItem = lineTrans.FindChild(tileName).gameObject.GetComponent<ReelItem>();
                if (tileItem != null)
                {
                    tileItem.ResumeSlotTileColor();
                }
            }
        }
    }

    //图标变暗
    private IEnumerator HighLightItems()
    {
        // Winning cells get their colour back and ShowChoice2; the rest darken. Coin payout starts
        // 2.5 s later.
        yield return new WaitForEndOfFrame();

        Messenger.Broadcast<string , bool>("GAME_MSG_PLAY_SOUND" , "ShowChoice" , false);

        for(int i = 0 ;i <= _matrixLineData.GetUpperBound(0);i ++)
        {
            Transform lineTrans = _reelTransformArray[i];
            string tileName;
            for(int j = 0 ;j <= _matrixLineData.GetUpperBound(1);j ++)
            {
                tileName = "ReelItem" + (_arrayReelItems[i] + 2 - j).ToString("00");

                ReelItem tileItem = lineTrans.FindChild(tileName).gameObject.GetComponent<ReelItem>();
                if ( _matrixLineData[i,j] > 0)
                {
                    tileItem.ResumeSlotTileColor();
                    tileItem.ShowChoice2(1f, null);
                }
                else
                    tileItem.SetSlotTileColorDarken2();
            }
        }
        yield return new WaitForSeconds(2.5f);

        AnimationPayoutCoins();
    }

#endregion

    public override void ExitFreeSpinGame()
    {
        foreach(GameObject item in _listFreeWildItem)
        {
            if (item != null)
                DestroyObject(item);
        }
        _listFreeWildItem.Clear();
		base.ExitFreeSpinGame();
	}

    /// <summary>
    /// 2.2 s outside free play or when lines paid, else 0.
    /// </summary>
    protected override float getDrawLineDelayTime()
    {
        float _delayTime = 0.0f;
            if(!_freePlayData.isFreePlay || _result.TotalLinePayout > 0 )
            {
                _delayTime = _delayTime + 2.2f;
            }
        return _delayTime;
    }
#endregion
    private List <GameObject> _listFreeWildItem = new List<GameObject> ();
        
    public override List<List<UnityEngine.Vector3>> ListLineData
    {
        get
        {
            return _listLineData;
        }
    }


}
