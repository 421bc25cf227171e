/*
 * Runs a pick-a-tile treasure game triggered by bonus-token symbols. OnMiniGameResult first resets
 * the five-level board with clearData. It then clones each token into the game area and starts the
 * slot-out transition. Once the last clone finishes its fly-in, its coroutine loads the server
 * pick values and opens level 1. Each click uses up one pick value. When a level's picks run out,
 * the next level opens; a click with no values left reveals the snake and ends the round. Clearing
 * level 4 shows the final prize. The result dialog's return button plays the slot-in animation,
 * and that animation's end event calls ExitMiniGame.
 */
using UnityEngine;
using DALROVAN.Data;
using System.Collections;
using System.Collections.Generic;

using System;
using System.Linq;
using Holoville.HOTween;
using System.Text.RegularExpressions;

namespace DALROVAN.MiniGame
{
    public class ForestAdventureBonusTokenGame : MiniGame
    {
        /// <summary>
        /// Sets the number of picks at the start of a round, which matches getLeftChoose for level
        /// 1 with no picks made.
        /// </summary>
        private int TOTAL_SEL_NUM = 3;
        
        public GameObject _gameMain;
        public GameObject _bottom;
        public GameObject m_entity;
        public GameObject m_resultDlg;
        public GameObject m_effCamera;
        int m_leftNum = 3;
        private UILabel m_label;
        /// <summary>
        /// Set only by showBigWin. It chooses the result text and whether the return button sends
        /// the achievement message.
        /// </summary>
        private bool m_hasFoundMe = false;
        List<int> m_eachDatas = new List<int>();
        private List<int> m_openedItem = new List<int>();
        private List<GameObject> m_items = new List<GameObject>();
        /// <summary>
        /// Once the snake is shown, further clicks are ignored.
        /// </summary>
        private bool _showSnake = false;
        private int choseNumInThisLevel = 0;

        public GameObject m_snake;
        string find_DESC = "CONGRATULATIONS! YOU FOUND THE TREASURE";
        string unfind_DESC = "YOU DIDN'T FIND THE TREASURE";
        Color alphaColor = new Color(0.5f,0.5f,0.5f,0.2f);
        Color unAlphaColor = new Color(1.0f,1.0f,1.0f,1.0f);
        List<List<GameObject>> lvItems = new List<List<GameObject>>();
        private List<GameObject> curLevel = new List<GameObject>();
        private int curLevelNum = 1;
        private List<int> pickData = new List<int>();
        private GameObject m_clickEff;
        protected override void Awake()
        {
            base.Awake();
            _resuldId = MiniGameResultId.ForestVenture_BonusToken;
            m_label = m_entity.transform.FindChild("Under/leftNum").GetComponent<UILabel>();
            m_clickEff = Resources.Load<GameObject>("Fx/effectClick");
        }

        protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
        {

            if(false == base.OnMiniGameResult(result, next))
                return false;

            _result = result;
            clearData();
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ReelItem child = SlotBase.Inst._reelArray[i].items[2+j];
                    int tileType = child.GetTileType();
                    // Tile type 10 is marked as the bonus token. Each one found is cloned; the
                    // reel item itself is left in place.
                    if(tileType == 10) // bonus token
                    {
                        child.ShowChoice();
                        // The row maps the line table as 2+j modulo 3: rows j=0, 1 and 2 use
                        // tables 2, 0 and 1. Within a table, entry 1+i gives the reel's column.
                        List<Vector3> lineData = SlotBase.Inst.ListLineData[(2+j)%3];
                        Vector3 pos = lineData[1+i];
                        GameObject itemBonus = Instantiate(child.gameObject) as GameObject;
                        itemBonus.transform.parent = _gameRoot.transform.parent;
                        itemBonus.transform.localPosition = new Vector3(pos.x,pos.y,pos.z);
                        itemBonus.transform.localScale = new Vector3(0.6f,0.6f,1.0f);
                        // This results in a starting scale of 0.6 × 320 = 192 on x and y, which
                        // BonusHotweenAnim grows to 275.2.
                        itemBonus.transform.localScale *= 320;
                        itemBonus.GetComponent<ReelItem>().SetSortingOrder(36);
                        _listReelItems.Add(itemBonus);
                    }
                }
           }
           InitBonusAnimation();
           StartCoroutine((delayDown()));
           return true;
       }

       private void InitBonusAnimation()
       {
        for(int i = 0;i < _listReelItems.Count;i++){
            if(_listReelItems[i] != null)
                StartCoroutine(BonusHotweenAnim(_listReelItems[i].transform,i));
        }
       }

    /// <summary>
    /// Each clone moves to the local point (0,0,1) over 1 s. Only the coroutine for the last clone
    /// then resets the pick state, opens level 1 and brings in the board, so that setup runs once
    /// per round.
    /// </summary>
    private IEnumerator BonusHotweenAnim(Transform tf, int index)
    {
        Vector3 moveTo = new Vector3(0,0,1);
        TweenParms parms = new TweenParms().Prop("localPosition", moveTo).Ease(EaseType.Linear);
        parms.Prop("localScale", new Vector3(275.2f,275.2f,1)).Ease(EaseType.Linear);
        HOTween.To(tf, 1, parms);
        yield return new WaitForSeconds(1.0f);
        if(index == _listReelItems.Count - 1)
        {
            m_eachDatas.Clear();
            m_leftNum = TOTAL_SEL_NUM;
            m_label.text = string.Empty + m_leftNum;
            m_items.Clear();
            m_openedItem.Clear();
            m_hasFoundMe = false;
            _showSnake = false;
            
            
            Debug.LogWarning("List Data is: ");
            for(int i=0;i<_result.ListData.Count;i++)
            {
                Debug.LogWarning("click " + i + " = "+_result.ListData[i]);
            }

            // pickData holds the same list object as _result.ListData, so each RemoveAt in
            // buttonClick also shortens the result's list.
            pickData = _result.ListData;
            focusLevel(1);

            yield return new WaitForSeconds(0.05f);
            DisposeAllListReelItems();
            yield return new WaitForSeconds(1.0f);
            m_entity.SetActive(true);
            // The z scale is set to 0, and only x and y are used for display here.
            m_entity.transform.localScale = new Vector3(1.0f,1.0f,0);
            m_entity.GetComponent<Animator>().Rebind();
            m_entity.GetComponent<Animator>().Play("BonusToken");
            // The board animator may have been left paused by an earlier middle event, so its
            // speed is reset to 1 before the new round plays.
            recvPlayAnim();
            m_entity.GetComponent<Animator>().enabled = true;
            _miniGameBG.SetActive(true);
            TweenAlpha miniGameAlpha = _miniGameBG.transform.GetComponent<TweenAlpha>();
            if(miniGameAlpha == null) miniGameAlpha = _miniGameBG.AddComponent<TweenAlpha>();
            miniGameAlpha.PlayForward();
        }
    }

    /// <summary>
    /// One second after the result, the slot area slides out and the bottom buttons and bar are
    /// turned off.
    /// </summary>
    private IEnumerator delayDown()
    {
        yield return new WaitForSeconds(1.0f);
        Animation anim = _gameMain.GetComponent<Animation>();
        anim.Play("slotOutAnim");
        SlotBase.Inst.DisEnableBottomBts();
        changeBar(_bottom,false);
    }

    /// <summary>
    /// A missing TweenAlpha is created as a 2 s fade from 0 to 1, and it is reversed right away
    /// when hiding. An existing one is simply played forward or backward.
    /// </summary>
    private void changeBar(GameObject bottom,bool isShow)
    {
        if(!bottom.GetComponent<TweenAlpha>()){
            TweenAlpha ta = bottom.AddComponent<TweenAlpha>();
            ta.from = 0;
            ta.to = 1;
            ta.duration = 2.0f;
            if(!isShow)
                ta.PlayReverse();
        }
        else
        {
            if(isShow)
                bottom.GetComponent<TweenAlpha>().PlayForward();
            else
                bottom.GetComponent<TweenAlpha>().PlayReverse();
        }
        
    }

    /// <summary>
    /// Builds lvItems from children lv1 to lv5 in order. It clears each tile's handler, prize text
    /// and bonus mark and restores full colour. It also binds the animation events and the return
    /// button, so it must run before the fly-in coroutine calls focusLevel.
    /// </summary>
    private void clearData()
    {
        pickData.Clear();

        lvItems.Clear();
        curLevel = new List<GameObject>();

        for(int i = 1; i < 6; i ++)
        {
            GameObject lv = m_entity.transform.FindChild("lv" + i).gameObject;
            List<GameObject> childs = new List<GameObject>();
            foreach(Transform item in lv.transform)
            {
                UIEventListener.Get(item.gameObject).onClick = null;
                item.gameObject.transform.FindChild("money").gameObject.GetComponent<UILabel>().text = string.Empty;
                item.gameObject.transform.FindChild("Bonus").gameObject.GetComponent<UILabel>().enabled = false;
                UISprite spriteName = item.gameObject.GetComponent<UISprite>();
                if(spriteName != null)
                {
                    spriteName.enabled = true;
                    spriteName.color = unAlphaColor;
                }
                childs.Add(item.gameObject);
            }
            lvItems.Add(childs);
        }
        m_snake.SetActive(false);

        AnimEventListener.Get(m_entity).onMiddleAnim = pauseAnim;
        AnimEventListener.Get(m_entity).onEndAnim = endAnim;

        UIEventListener.Get(m_resultDlg.transform.FindChild("returnGameBtn").gameObject).onClick = backGame;
        AnimEventListener.Get(_gameMain).onSlotAnim = slotEnd;
    }

        /// <summary>
        /// Levels 1 to 4 are made clickable one at a time: the previous level's tiles lose their
        /// handler, the new level's gain buttonClick and the pick counter resets. Calling with 5
        /// instead fills the single lv5 tile with the first remaining list value and starts the big
        /// win 2.5 s later.
        /// </summary>
        private void focusLevel(int lvNum)
        {
            if(lvNum < 5)
            {
                Debug.Log("Focus Level: " + lvNum);
                List<GameObject> curLv = lvItems[lvNum - 1];
                foreach (GameObject item in curLevel)
                {
                    UIEventListener.Get(item.gameObject).onClick = null;
                }
                foreach (GameObject item in curLv)
                {
                    Debug.Log("Name: " + item.gameObject.name);
                    UIEventListener.Get(item.gameObject).onClick = buttonClick;
                }

                curLevel = curLv;
                curLevelNum = lvNum;
                choseNumInThisLevel = 0;
                recvPlayAnim();
            }
            else
            {
                List<GameObject> lastLv = lvItems[4];     
                lastLv[0].transform.FindChild("money").gameObject.GetComponent<UILabel>().text = _result.ListData[0].ToString();
                lastLv[0].transform.FindChild("Bonus").gameObject.GetComponent<UILabel>().enabled = true;
                StartCoroutine(Utilities.DelayAction(2.5f, () => showBigWin()));
            }

            
            
        }

        /// <summary>
        /// Gives the picks left on a level: 3 on level 1, 2 on level 2, and 1 on levels 3, 4 and 5,
        /// minus picks made. For example, level 2 with one pick gives 4 - 2 - 1 = 1.
        /// </summary>
        private int getLeftChoose(int level, int chosen)
        {
            if(level < 4)
            {
                return 4-level-chosen;
            }
            return 1-chosen;
        }

        private void buttonClick(GameObject button)
        {   
            // A counter of zero also blocks clicks during the 0.8 s pause before the next level
            // opens.
            if(m_leftNum <= 0 || _showSnake)
                return;
            // Unhooking the handler first means each tile can only be picked once.
            UIEventListener.Get(button).onClick = null;
            Debug.Log(button.name);

            Utilities.PlayEffect(m_effCamera, m_clickEff, false, 1.0f, new Vector3?(button.transform.position));
            
            // Each pick takes the next server value in order. When no values are left, the pick is
            // the losing one: the level is dimmed and the snake appears.
            if(pickData.Count > 0)
            {
                int money = pickData[0];
                pickData.RemoveAt(0);
                showOneMoney(button, money);
            }
            else
            {
                foreach (GameObject item in lvItems[curLevelNum-1])
                {
                    UISprite spriteName = item.transform.GetComponent<UISprite>();
                    if(spriteName != null)
                    {
                        spriteName.color = alphaColor;
                    }
                }
                showSnake(button);
                
                return;
            }
            choseNumInThisLevel += 1;
            m_leftNum = getLeftChoose(curLevelNum, choseNumInThisLevel);
            if(m_leftNum <= 0)
            {
                m_label.text = "0";
                foreach (GameObject item in lvItems[curLevelNum-1])
                {
                    UISprite spriteName = item.transform.GetComponent<UISprite>();
                    if(spriteName != null)
                    {
                        spriteName.color = alphaColor;
                    }
                }

                StartCoroutine(Utilities.DelayAction(0.8f, () =>
                {
                    // curLevelNum is advanced before focusLevel reads it, and focusLevel resets
                    // choseNumInThisLevel to 0. The new label therefore shows the new level's full
                    // allowance; finishing level 4 leads to level 5 and a count of 1.
                    focusLevel(curLevelNum += 1);
                    m_leftNum = getLeftChoose(curLevelNum, choseNumInThisLevel);
                    m_label.text = string.Empty + m_leftNum;
                }));
            }
            else
            {
                m_label.text = string.Empty + m_leftNum;
            }
            
        }
        private void showOneMoney(GameObject btn, int money)
        {
            UISprite spriteName = btn.GetComponent<UISprite>();
            spriteName.enabled = false;
            GameObject mon = btn.transform.FindChild("money").gameObject;
            mon.GetComponent<UILabel>().color = unAlphaColor;
            StartCoroutine(moneyScale(mon, money));
        }

        private void showSnake(GameObject btn)
        {
            _showSnake = true;
            m_snake.transform.position = btn.transform.position;
            UISprite spriteName = btn.GetComponent<UISprite>();
            spriteName.enabled = false;
            m_snake.SetActive(true);
            m_hasFoundMe = false;

            StartCoroutine(waitEnd());
        }

        /// <summary>
        /// After 2 s of showing the snake, the board's animator is stopped and the board shrinks to
        /// zero at the local origin over 1 s. The result dialog then opens with the not-found text,
        /// since showSnake cleared m_hasFoundMe.
        /// </summary>
        private IEnumerator waitEnd()
        {
            yield return new WaitForSeconds(2.0f);
            m_entity.GetComponent<Animator>().enabled = false;
            Vector3 moveTo = new Vector3(0,0,1);
            TweenParms parms = new TweenParms().Prop("localPosition", moveTo).Ease(EaseType.Linear);
            parms.Prop("localScale", new Vector3(0,0,1)).Ease(EaseType.Linear);
            HOTween.To(m_entity.transform, 1, parms);
            yield return new WaitForSeconds(1.0f);
            
            endAnim(null);
        }

        private void showBigWin()
        {
            m_hasFoundMe = true;
            
            Debug.LogError("Big is no effect");
            m_entity.GetComponent<Animator>().Play("FinishBonusToken");
            recvPlayAnim();
        }

        /// <summary>
        /// This is bound to the board's middle-animation event. It freezes the Animator until
        /// recvPlayAnim, which focusLevel and showBigWin call, sets the speed back to 1.
        /// </summary>
        private void pauseAnim(GameObject obj)
        {
            obj.GetComponent<Animator>().speed = 0;
        }

        private void recvPlayAnim()
        {
            m_entity.GetComponent<Animator>().speed = 1;
        }

        /// <summary>
        /// This is reached from the board's end-animation event or from waitEnd. The payout is
        /// shown with a dollar sign and thousands separators.
        /// </summary>
        private void endAnim(GameObject obj)
        {
            Debug.Log("Animation Finish");
            GameObject win = m_resultDlg.transform.FindChild("winMoney").gameObject;
            string ss = convNum(_result.TotalPayout + "");
            win.GetComponent<UILabel>().text = "$" +ss;
            string showText = string.Empty;
            if(m_hasFoundMe)
                showText = find_DESC;
            else
                showText = unfind_DESC;
            m_resultDlg.transform.FindChild("resultDescribe").gameObject.GetComponent<UILabel>().text = showText;
            m_resultDlg.SetActive(true);
            m_resultDlg.GetComponent<TweenScale>().PlayForward();
        }

        private void slotEnd(GameObject obj)
        {

            ExitMiniGame();
        }

        private void backGame(GameObject button)
        {
            Animation anim = _gameMain.GetComponent<Animation>();
            anim.Play("slotInAnim");
            SlotBase.Inst.EnableBottomBts();
            changeBar(_bottom,true);
            
            m_resultDlg.SetActive(false);
            StartCoroutine(revBlack());
            m_entity.GetComponent<Animator>().enabled = false;
            // The achievement broadcast goes out only when the round was won, 2 s after the dialog
            // closes.
            if(m_hasFoundMe)
                StartCoroutine(Utilities.DelayAction(2.0f, () => Messenger.Broadcast<int, long>("ach_callback", 16, 1)));
            
        }

        private IEnumerator revBlack()
        {
            TweenAlpha tweenAlpha = _miniGameBG.GetComponent<TweenAlpha>();
            if(tweenAlpha == null) 
                tweenAlpha = _miniGameBG.AddComponent<TweenAlpha>();
            tweenAlpha.PlayReverse();
            yield return new WaitForSeconds(0.5f);
            _miniGameBG.SetActive(false);
        }
        


        /// <summary>
        /// The label pops from zero to 1.04 over 0.4 s, then settles at 1.0 over 0.1 s.
        /// </summary>
        private IEnumerator moneyScale(GameObject label, int money,bool showBonus = false)
        {
            label.transform.localScale = new Vector3(0,0,0);
            label.GetComponent<UILabel>().text = "$" + money;
            iTween.ScaleTo(label,new Vector3(1.04f,1.04f,1),0.4f);
            yield return new WaitForSeconds(0.4f);
            iTween.ScaleTo(label,new Vector3(1.0f,1.0f,1),0.1f);
        }

        /// <summary>
        /// Group 1 lazily takes the fewest leading digits that leave whole groups of three. Group 2
        /// captures each following triple, and group 3 keeps any decimal part. For example,
        /// "1234567" gives "1", "234" and "567", which becomes "1,234,567"; "100" stays "100".
        /// </summary>
        private string convNum(string num)
        {
            string s = string.Empty;
            Regex rx = new Regex(@"(\d+?)(\d{3})*(\.\d+|$)");
            
            Match m = rx.Match(num);
            s += m.Groups[1].Value;
            for(int i = 0; i < m.Groups[2].Captures.Count; i ++)
            {
                s += ",";
                s += m.Groups[2].Captures[i].Value;
            }
            s += m.Groups[3].Value;
            return s;
        }
    }
}
