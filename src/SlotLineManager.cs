/*
 * Builds and draws win lines for a 3-row, 5-reel grid with Vectrosity. InitialVecMatrix3X5 fills a
 * 31×7 grid of candidate points from the reel area size. getLinePositionData turns each payline
 * (one row index per reel) into a 7-point path through that grid. InitAdjustLineData then derives
 * a shorter path from it by dropping interior points. The draw methods render those shorter paths
 * under LineRoot, cycling through five materials, and can send a trail effect along them. The
 * calls must run in that order, since each reads what the earlier one stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// 画 WinLine 的管理类
/// </summary>
public class SlotLineManager : MonoBehaviour{
	private GameObject          _fxLineTrail;
    private GameObject          lineRoot;
    private List<Vector3[]>     lineEdgeArray;
    private Material[]          _material;
    private Texture2D[]         _tex2d;
    /// <summary>
    /// Shared by every draw method: each line takes slot _colorLineIdx % 5 of _material and _tex2d,
    /// then advances it, so consecutive lines cycle through the five colours.
    /// </summary>
    private int                 _colorLineIdx               = 0;
    /// <summary>
    /// Rows 1–9, 11–19 and 21–29 hold the y slots for payline rows 2, 1 and 0. Column 0 is the left
    /// edge, columns 1–5 are the reel centres and column 6 is the right edge.
    /// </summary>
    private Vector3[,]          _vecMatrix                  = new Vector3[(20+10+1),7];//Matrix [y,x]
    /// <summary>
    /// One 7-point path per payline, in payline order; _listAdjustLineData holds the shortened
    /// paths at the same indices, and those are what gets drawn.
    /// </summary>
    private List<List<Vector3>> _listLineData               = new List<List<Vector3>>();
    private List<List<Vector3>> _listAdjustLineData         = new List<List<Vector3>>();
    private GameObject          _fxCamera;
    public  List<List<Vector3>> ListLineData                {get { return _listLineData; }}

    //--------------------------------------------------------
    public static SlotLineManager _instance;
    void Awake () {
        _instance = this;
        _material = new Material[5];
        _tex2d = new Texture2D[5];
        _colorLineIdx = 0;

        string[] str1 = { 
                          "GFX_LineEnd_Yellow",
                          "GFX_LineEnd_Red",
                          "GFX_LineEnd_Pink",
                          "GFX_LineEnd_Green",
                          "GFX_LineEnd_Blue",
        };
        string[] str2 = {
                            "yellowLine",
                            "redLine",
                            "pinchLine",
                            "greeLine",
                            "blueLine",
        };

        for ( int i = 0 ;i < _tex2d.Length ; i ++)
        {
            Texture2D temp2d = Resources.Load("Games/FruitFiesta/line/" + str1[i]) as Texture2D;
            if ( temp2d != null )
                _tex2d[i] = temp2d;
            
            Material temp = Resources.Load("Games/FruitFiesta/Materials/" + str2[i]) as Material;
            if ( temp != null )
                _material[i] = temp;
        }

        // LineRoot and effectCamera must exist under this UIRoot; lines are parented to the first
        // and trail effects to the second.
        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
        lineRoot      = uiRoot.transform.Find("mainCamera/GameMain/LineRoot").gameObject;
        _fxCamera    = uiRoot.transform.Find("effectCamera").gameObject;
        _fxLineTrail = Resources.Load("Prefabs/roundTail") as GameObject;
    }

    //----------------------------method---------------------------
    public void getLinePositionData(GameObject first, List<List<int>> paylines)
    {
        Vector3 pos = first.transform.localPosition;
               
        // hang counts, per row and reel, how many paylines already passed through that cell, and
        // each later line takes the next slot from hang1 or hang2, so overlapping lines fan out
        // from the band's centre. Example: the first three paylines on row 0 of reel 0 get matrix
        // rows 25, 26 and 24.
        int[,] hang = new int[3, 5];

        // hang2 steps the other way round the centre and is used for row 2 only. After nine lines
        // share a cell, the % 9 wraps back to the centre slot.
        int[] hang1 = { 5, 6, 4, 7, 3, 8, 2, 9, 1 };
        int[] hang2 = { 5, 4, 6, 3, 7, 2, 8, 1, 9 };
        int line3Count = 20;
        int line2Count = 10;
        int line1Count = 0;

        for (int i = 0; i < paylines.Count; i++)
        {
            List<Vector3> line = new List<Vector3>();
            for (int j = 0; j <= 4; j++)
            {
                Vector3 position = new Vector3();
                // Row values must be 0, 1 or 2, because hang has only three rows.
                int lineIndex = paylines[i][j];
                int dizhi = 0;
                switch (lineIndex)
                {
                    case 0:
                        dizhi = line3Count + hang1[hang[lineIndex, j] % 9];
                        break;
                    case 1:
                        dizhi = line2Count + hang1[hang[lineIndex, j] % 9];
                        break;
                    case 2:
                        dizhi = line1Count + hang2[hang[lineIndex, j] % 9];
                        break;
                }

                // Reel 0 also adds the left edge and reel 4 the right edge, at that reel's y, so
                // every path has exactly 7 points.
                if (j == 0)
                {
                    position = _vecMatrix[dizhi, j];
                    line.Add(pos + position);

                    position = new Vector3();
                    position = _vecMatrix[dizhi, j + 1];
                    line.Add(pos + position);
                }
                else if (j == 4)
                {
                    position = _vecMatrix[dizhi, j + 1];
                    line.Add(pos + position);

                    position = new Vector3();
                    position = _vecMatrix[dizhi, j + 2];
                    line.Add(pos + position);
                }
                else
                {
                    position = _vecMatrix[dizhi, j + 1];
                    line.Add(pos + position);
                }
                hang[lineIndex, j]++;
            }
            _listLineData.Add(line);
        }

        InitAdjustLineData(paylines);
    }

    /// <summary>
    /// Leaves out reel centres that a straight segment can span: the middle of a strictly rising or
    /// falling run of three rows, and a reel flanked by two reels on the same row. Points 0, 1, 5
    /// and 6 are always kept. Examples: rows 1,1,1,1,1 give points 0,1,5,6; rows 0,1,2,1,0 give
    /// 0,1,3,5,6.
    /// </summary>
    public void InitAdjustLineData(List<List<int>> paylines)
    {
        for ( int i = 0 ; i < paylines.Count; i ++)
        {
            List<Vector3>  temp = new List<Vector3> ();

            temp.Add(_listLineData[i][0]);
            int  j = 0;
            // After a diagonal, j jumps by 2 so the spanned middle reel is not tested again; the
            // loop leaves j at 3 or 4.
            for (j = 0 ; j <= 2 ; )
            {
                if((paylines[i][j] > paylines[i][j+1] && paylines[i][j+1] > paylines[i][j+2]) || 
                   (paylines[i][j] < paylines[i][j+1] && paylines[i][j+1] < paylines[i][j+2]) )
                {
                    temp.Add(_listLineData[i][j+1]);
                    j+=2;
                }
                else if( j > 0 && paylines[i][j-1] == paylines[i][j] && paylines[i][j] == paylines[i][j+1])
                {
                    ++j;
                }
                else
                {
                    temp.Add(_listLineData[i][j+1]);
                    ++j;
                }
            }

            for ( ; j < 5 ; j ++)
            {
                if( j < 4 && paylines[i][j-1] == paylines[i][j] && paylines[i][j] == paylines[i][j+1])
                {
                    continue;
                }
                else
                    temp.Add(_listLineData[i][j+1]);
            }

            temp.Add(_listLineData[i][6]);
            _listAdjustLineData.Add(temp);
        }
    }

    /// <summary>
    /// x splits the width into five columns with centres at half a column; y rises by a thirtieth
    /// of the height per row. Example with size 1000×600: x = 0, 100, 300, 500, 700, 900, 1000, and
    /// row 25 has y = 500.
    /// </summary>
    public void InitialVecMatrix3X5(Vector2 size)
    {
        int scrollW = (int)size.x;
        int scrollH = (int)size.y;
        
        float unitX = scrollW / 10f;
        float unitY = scrollH / 30f;
        
        for (int i = 0; i <= _vecMatrix.GetUpperBound(0); i++)
        {
            for (int j = 0; j <= _vecMatrix.GetUpperBound(1); j++)
            {
                // scrollW / 5 below divides integers, so a width of 1003 gives a step of 200.
                Vector3 pos = new Vector3();
                
                //x
                if (j == 0)
                    pos.x = 0;
                else if (j == 6)
                    pos.x = scrollW;
                else
                    pos.x = unitX + (j - 1) * (scrollW / 5);
                
                //y
                pos.y = unitY * i;
                
                _vecMatrix[i,j] = pos;
            }
        }
        // On the edge columns and reels 0 and 4, rows 9 and 21 copy rows 8 and 22, moving the slot
        // of each outer band that is nearest the 11–19 band one step away from it. Rows 0, 10, 20
        // and 30 are filled but never picked by getLinePositionData.
        _vecMatrix[9,0].y = _vecMatrix[8,0].y;
        _vecMatrix[21,0].y = _vecMatrix[22,0].y;
        _vecMatrix[9,6].y = _vecMatrix[8,6].y;
        _vecMatrix[21,6].y = _vecMatrix[22,6].y;
        _vecMatrix[9,1].y = _vecMatrix[8,1].y;
        _vecMatrix[21,1].y = _vecMatrix[22,1].y;
        _vecMatrix[9,5].y = _vecMatrix[8,5].y;
        _vecMatrix[21,5].y = _vecMatrix[22,5].y;
    }

    /// <summary>
    /// Draws without waiting a frame; DoDecLine uses this to rebuild lines.
    /// </summary>
    public void DrawLineNoDelay(int lineIdx){
        List<Vector3> listData      = _listAdjustLineData[lineIdx];
        LineManager lineManager     = VectorLine.lineManager;
        VectorLine line             = LineUtils.CreateChildLine(lineRoot,listData.ToArray(),20,Color.white,_material[_colorLineIdx % 5],_tex2d [_colorLineIdx % 5]);
        lineManager.AddLine(line, null, 0f);
        _colorLineIdx ++;
    }

    /// <summary>
    /// Waits for the end of the frame and plays ShowLine before drawing. With drawPointFx, it
    /// spawns the trail prefab under the effect camera and moves it along the path, destroying it
    /// 0.1 s after the move's callback.
    /// </summary>
    public IEnumerator DrawLine(int lineIdx, bool drawPointFx = false){
        yield return new WaitForEndOfFrame();

        Messenger.Broadcast<string , bool>("GAME_MSG_PLAY_SOUND" , "ShowLine" , false);

        List<Vector3> listData      = _listAdjustLineData[lineIdx];
        LineManager lineManager     = VectorLine.lineManager;
        VectorLine line             = LineUtils.CreateChildLine(lineRoot, listData.ToArray(), 20, Color.white, _material[_colorLineIdx % 5], _tex2d[_colorLineIdx % 5]);
        lineManager.AddLine(line, null, 0f);

        if (drawPointFx == true)
        {
            GameObject fxPoint = Instantiate(_fxLineTrail) as GameObject;
            {
                if (fxPoint)
                {
                    GameObject body                 = fxPoint.transform.Find("body").gameObject;
                    GameObject _instanceObject      = body.transform.parent.gameObject;
                    _instanceObject.transform.parent   = _fxCamera.transform;
                    _instanceObject.SetActive(true);
                    
                    _instanceObject.LinearPathMove(listData.ToArray(), 1.3f, true, delegate(){
                        Destroy(fxPoint, 0.1f);
                    });
                }
            }
        }
        _colorLineIdx ++;
    }

    /// <summary>
    /// Each nonzero lineWins index goes to the highlight callback, 1.5 s apart, and the count goes
    /// to _callLineNum. Colours are then reset, each winning line is drawn with its trail, and
    /// _callDrawLineOver fires. Example: two wins make the first phase 0.5 + 2 × 1.5 = 3.5 s.
    /// </summary>
    public IEnumerator DrawLines(long[] lineWins, System.Action<int> _callHighLightAndDrawLine, System.Action _callResumeColor, System.Action<int> _callLineNum, System.Action _callDrawLineOver)
    {
        yield return new WaitForSeconds(0.5f);

        int lineNum = 0;
            for (int i = 0; i < lineWins.Length; i++)
            { 
                if (lineWins[i] != 0)
                {
                    lineNum++;
                    _callHighLightAndDrawLine(i);
                    yield return new WaitForSeconds(1.5f);
                }
            }

            _callLineNum(lineNum);

            yield return new WaitForSeconds(0.5f);

            _callResumeColor();
            for (int i = 0; i < lineWins.Length; i++)
            {
                if (lineWins[i] != 0)
                {
                    yield return StartCoroutine(DrawLine(i,true));
                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield return new WaitForSeconds(1.0f);
            _callDrawLineOver();

    }

    

        /// <summary>
        /// If the line manager's count differs from curLineCount, calls _callBack, clears all lines
        /// and redraws the first curLineCount paths. It then removes only one line when
        /// willLineCount differs, however large the gap.
        /// </summary>
        public void DoDecLine(int curLineCount,int willLineCount,System.Action _callBack)
        {
            if (VectorLine.lineManager.LineCount != curLineCount)
            {
                _callBack();
                VectorLine.lineManager.RemoveAllLines();
                for (int i = 0; i < curLineCount; i++)
                {
                    DrawLineNoDelay(i);
                }

            }
            if (willLineCount != curLineCount)
            {
                 VectorLine.lineManager.RemoveLastLine();
            }
        }
        /// <summary>
        /// Same resynchronisation, but through DrawLine coroutines, so redrawn lines appear at the
        /// end of the frame. It then adds path curLineCount, the zero-based next one, with its own
        /// 2.5-duration trail that starts before that line is drawn.
        /// </summary>
        public void DoIncLine(int curLineCount, int willLineCount, System.Action _callBack)
        {
            if (VectorLine.lineManager.LineCount != curLineCount)
            {
                _callBack();
                VectorLine.lineManager.RemoveAllLines();
                for (int i = 0; i < curLineCount; i++)
                {
                    StartCoroutine(DrawLine(i));
                }
            }
            if (willLineCount != curLineCount)
            {
                StartCoroutine(DrawLine(curLineCount));


                GameObject fxPoint = Instantiate(_fxLineTrail) as GameObject;
                {
                    if (fxPoint)
                    {
                        GameObject body = fxPoint.transform.Find("body").gameObject;
                        GameObject _instanceObject = body.transform.parent.gameObject;
                        _instanceObject.transform.parent = _fxCamera.transform;

                        List<Vector3> listData = _listAdjustLineData[curLineCount];

                        _instanceObject.SetActive(true);
                        _instanceObject.LinearPathMove(listData.ToArray(), 2.5f, true, delegate
                        {
                            Destroy(fxPoint, 0.5f);
                        });
                    }
                }
            }
        }


}
