/*
 * Runs a three-pick prize round. OnMiniGameResult highlights Fish_S2 tiles in view and spawns up
 * to three bonus icons that fly to the centre. The last icon's coroutine shuffles five item
 * sprites, binds listeners, copies the result's ListData into m_eachDatas and later sets
 * m_isInitOK, so Update starts flickering hints. Each click spends one pick and reveals the next
 * ListData value in click order. A value equal to the GetMaxData result ends the round as found;
 * otherwise the third miss reveals it on a remaining item. Animator events open the result dialog,
 * whose button restores the slot screen before exit.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Holoville.HOTween;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace DALROVAN.MiniGame
{
    public class PirateFindMeGame : MiniGame
    {
        /// <summary>
        /// Result-dialog texts; endAnim picks one by m_hasFoundMe.
        /// </summary>
        private const string find_DESC = "CONGRATULATIONS! YOU FOUND THE MERMAID";
        private const string unfind_DESC = "YOU DIDN'T FIND THE MERMAID";
        public GameObject _bonusPrefeb;
        public GameObject _gameMain;
        public GameObject _bottom;
        public GameObject m_entity;
        public GameObject m_resultDlg;
        public GameObject m_Me;
        public GameObject m_clickEff;
        public GameObject m_fallWaterEff;
        public GameObject m_effCamera;

        /// <summary>
        /// alphaColor dims the unpicked values when the round ends without a find. unAlphaColor is
        /// full colour for picked values and for all values after a find.
        /// </summary>
        private Color alphaColor = new Color(0.5f, 0.5f, 0.5f, 0.8f);
        private Color unAlphaColor = new Color(1, 1, 1, 1);

        private UILabel m_label; //total Num
        private bool m_hasFoundMe;
        
        /// <summary>
        /// Picks per round; it is also the base for turning m_leftNum into the data index of the
        /// current pick (see buttonClick).
        /// </summary>
        private int TOTAL_SEL_NUM = 3;
        private int m_leftNum = 3; //剩余次数

        /// <summary>
        /// Prize values from the result's ListData, consumed in click order: the nth click reads
        /// entry n-1, not an entry tied to the clicked item.
        /// </summary>
        private List<int> m_eachDatas = new List<int>();
        private List<int> m_openedItem = new List<int>();
        /// <summary>
        /// Clickable items and their "me" hint children, kept as parallel lists. A clicked item is
        /// removed from both, so index k still refers to the same remaining item in Update,
        /// countLeftData and showLeftMoney.
        /// </summary>
        private List<GameObject> m_items = new List<GameObject>();
        private List<GameObject> m_meGOs = new List<GameObject>();

        /// <summary>
        /// Set only at the end of the last icon's setup coroutine; Update stays idle until then.
        /// </summary>
        private bool m_isInitOK = false;
        private bool m_isOnClick = false;

        /// <summary>
        /// Hint timer state for Update: the time of the last flicker, the object flickered, and the
        /// current and previous random picks used to avoid repeating an item.
        /// </summary>
        private float _startTime = 0.0f;
        private GameObject _lastGO = null;
        int index = 0;
        int lastIndex = 0;

        protected override void Awake() {
            base.Awake();
            _resuldId = DALROVAN.Data.MiniGameResultId.Pirate_FindMe;
        }

        /// <summary>
        /// Returns false without touching state when the base call rejects the result. Otherwise it
        /// resets every per-round list and flag, so a later round does not see the previous round's
        /// items or picks.
        /// </summary>
        protected override bool OnMiniGameResult(DALROVAN.Data.IMiniGameResult result, System.Action next) {
            if (!base.OnMiniGameResult(result, next)) return false;

            m_entity.SetActive(true);
            m_eachDatas.Clear();
            m_leftNum = TOTAL_SEL_NUM;
            m_label = m_entity.transform.FindChild("Under/leftNum").GetComponent<UILabel>();
            m_label.text = "" + m_leftNum;
            m_items.Clear();
            m_meGOs.Clear();
            m_isInitOK = false;
            m_openedItem.Clear();
            m_hasFoundMe = false;
            m_isOnClick = false;

            // delayDown runs alongside the icon spawning below and hides the slot screen after 1.3
            // s.
            StartCoroutine(delayDown());

            int num = 0;
            // Scans 5 columns by 3 visible rows (reel slots 2 to 4). Row j maps to line data (2 +
            // j) % 3, so rows 0, 1, 2 use entries 2, 0, 1, and column i uses point 1 + i of that
            // line.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ReelItem item = SlotBase.Inst._reelArray[i].items[2 + j];
                    int type = item.GetTileType();
                    if (type == (int)eSlotTile.Fish_S2)
                    {
                        item.ShowChoice(0.5f);
                        List<Vector3> listLine = SlotBase.Inst.ListLineData[(2 + j) % 3];
                        Vector3 vc = listLine[1 + i];
                        // Every matching tile is highlighted, but icons are made only for the
                        // first three. break leaves only this column's row loop, so later columns
                        // are still scanned and further matches are highlighted without icons.
                        if (++num <= 3)
                        {
                            GameObject now = GameObject.Instantiate(_bonusPrefeb) as GameObject;
                            now.transform.parent = _gameRoot.transform.parent.transform;
                            now.transform.localPosition = new Vector3(vc.x, vc.y, vc.z);
                            now.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
                            _listReelItems.Add(now);
                        }
                        else break;
                    }
                }
            }

            Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "StartFishMiniGame", false); 
            // Starts the fly-in; the coroutine of the last icon performs the rest of the setup.
            InitBonusAnimation();
            return true;
        }

        /// <summary>
        /// After 1.3 s, plays the slot exit animation, disables the bottom buttons and fades the
        /// bottom bar out; revBlack later reverses these steps.
        /// </summary>
        private IEnumerator delayDown()
        {
            yield return new WaitForSeconds(1.3f);
            Animation anim = _gameMain.GetComponent<Animation>();
            anim.Play("slotOutAnim");
            SlotBase.Inst.DisEnableBottomBts();
            changeBar(_bottom, false);
        }

        /// <summary>
        /// Fades a bar with one TweenAlpha that is created on first use (0 to 1 over 2 s) and
        /// reused afterwards. It plays forward to show and in reverse to hide.
        /// </summary>
        private void changeBar(GameObject bottom,bool isShow)
        {
            if(!bottom.GetComponent<TweenAlpha>())
            {
                TweenAlpha ta = bottom.AddComponent<TweenAlpha>();
                ta.from = 0.0f;
                ta.to = 1.0f;
                ta.duration = 2.0f;
                if(!isShow)
                    ta.PlayReverse();
            }
            else
            {
                if (isShow) bottom.GetComponent<TweenAlpha>().PlayForward();
                else bottom.GetComponent<TweenAlpha>().PlayReverse();
            }
        }

        /// <summary>
        /// Moves one bonus icon to local (0,0,1) while scaling it to 0.86 over 1 s. Only the call
        /// whose index is the last in _listReelItems continues into setup after its own 1 s wait,
        /// so setup runs once per round.
        /// </summary>
        private IEnumerator BonusHotweenAnim(Transform tf, int index)
        {
            Vector3 moveTo = new Vector3(0.0f, 0.0f, 1.0f);
            TweenParms parms = new TweenParms().Prop("localPosition", moveTo).Ease(EaseType.Linear);
            parms.Prop("localScale", new Vector3(0.86f, 0.86f, 1.0f)).Ease(EaseType.Linear);
            HOTween.To(tf, 1.0f, parms);

            yield return new WaitForSeconds(1.0f);
            if (index == _listReelItems.Count - 1)
            {
                m_entity.GetComponent<Animator>().SetBool("SelectFinish", false);
                m_entity.GetComponent<Animator>().enabled = true;
                // Shuffles sprite ids 1 to 5, so Item1 to Item5 show their icons in a random order
                // each round.
                List<int> ids = new List<int>() { 1, 2, 3, 4, 5 };
                List<int> newList = shulffList(ids);
                for (int i = 0; i < 5; i++)
                {
                    GameObject obj = m_entity.transform.FindChild("Item" + (i + 1)).gameObject;
                    replaceIcon(obj, newList[i]);
                    m_items.Add(obj);
                    GameObject meGO = obj.transform.FindChild("me").gameObject;
                    m_meGOs.Add(meGO);
                }

                m_entity.GetComponent<Animator>().Play("PreFindMe");
                yield return new WaitForSeconds(0.05f);

                DisposeAllListReelItems();
                
                addListener();

                // Listeners and prize data are set without a yield between them, so by the time a
                // click arrives m_eachDatas is already filled.
                for (int i = 0; i < _result.ListData.Count; i++) m_eachDatas.Add(_result.ListData[i]);

                // The background fades in 4 s later and the hints start 1 s after that: about 6.05
                // s after this coroutine began (1 + 0.05 + 4 + 1).
                yield return new WaitForSeconds(4.0f);
                _miniGameBG.SetActive(true);
                
                if(_miniGameBG.GetComponent<TweenAlpha>() != null) _miniGameBG.GetComponent<TweenAlpha>().PlayForward();

                yield return new WaitForSeconds(1.0f);
                m_isInitOK = true;
            }
        }

        private void InitBonusAnimation()
        {
            // Starts one fly coroutine per icon, all in the same frame; the index i lets each
            // coroutine know whether it is the last.
            for (int i = 0; i < _listReelItems.Count; i++) if (_listReelItems[i] != null) StartCoroutine(BonusHotweenAnim(_listReelItems[i].transform, i));
        }

        //打乱列表顺序
        private List<int> shulffList(List<int> orgList)
        {
            // Inserts each element at a random position from 0 to the current length, which yields
            // a random permutation. For example, 1 gives [1], 2 inserted at 0 gives [2,1], and 3
            // inserted at 1 gives [2,3,1].
            List<int> newList = new List<int>();
            foreach (int i in orgList) newList.Insert(UnityEngine.Random.Range(0, newList.Count + 1), i);
            return newList;
        }

        private void addListener()
        {
            // Assigning onClick and the animation callbacks replaces any handler left from an
            // earlier round rather than adding a second one.
            m_isOnClick = false;
            for (int i = 0; i < 5; i++) UIEventListener.Get(m_items[i]).onClick = buttonClick;
            UIEventListener.Get(m_resultDlg.transform.FindChild("returnGameBtn").gameObject).onClick = backGame;
            AnimEventListener.Get(m_entity).onEndAnim = endAnim;
            AnimEventListener.Get(m_entity).onMiddleAnim = fallWater;
            AnimEventListener.Get(_gameMain).onSlotAnim = slotEnd;
        }

        private void buttonClick(GameObject button)
        {
            // Ignores clicks while another click is being handled, after all picks are spent, or
            // after the mermaid was found.
            if (m_isOnClick) return;
            if (m_leftNum == 0) return;
            m_isOnClick = true;
            if (m_hasFoundMe) return;

            if (m_leftNum > 0)
            {
                // The clicked item loses its handler and leaves both parallel lists, so it cannot
                // be picked twice and no longer flickers.
                UIEventListener.Get(button).onClick = null;
                m_leftNum--;
                m_label.text = "" + m_leftNum;
                m_items.Remove(button);
                GameObject meGO = button.transform.FindChild("me").gameObject;
                m_meGOs.Remove(meGO);
                Utilities.PlayEffect(button, m_clickEff);

                
                // Data index of this pick after the decrement: picks 1, 2, 3 leave m_leftNum at 2,
                // 1, 0 and give idx 0, 1, 2.
                int idx = TOTAL_SEL_NUM - (m_leftNum + 1);
                int moneyN = m_eachDatas[idx];
                // A value equal to the list's GetMaxData result counts as finding her; the reveal
                // of the other values happens inside showMe.
                if(moneyN == m_eachDatas.GetMaxData()) {
                    Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "FoundFish", false);
                    m_hasFoundMe = true; 
                    StartCoroutine(showMe(button,moneyN,0));
                } 
                else {
                    Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "NotFoundFish", false);  
                    showOneMoney(button, moneyN);                  
                    // On the third miss, the remaining items reveal the maximum value on one of
                    // them.
                    if (m_leftNum == 0) showMeNotFound();
                }
            }
            m_isOnClick = false;
        }

        void Update()
        {
            // Hint loop: every 3 s, while picks remain and nothing has been found, it toggles one
            // remaining "me" object and toggles it back 0.8 s later.
            if (!m_isInitOK) return;
            if (m_isOnClick) return;
            if (m_hasFoundMe) return;

            if (m_leftNum > 0 && Time.time >= _startTime + 3.0f && m_meGOs.Count > 0)
            {
                index = UnityEngine.Random.Range(0, m_meGOs.Count);
                // Avoids repeating the previous item by stepping one place: with 4 items, a repeat
                // of 2 becomes 3 and a repeat of 3 becomes 2.
                if (lastIndex == index)
                {
                    if (index < m_meGOs.Count - 1)
                    {
                        index++;
                    }
                    else
                    {
                        index--;
                    }
                }

                lastIndex = index;

                _lastGO = m_meGOs[index] as GameObject;
                _lastGO.SetActive(!_lastGO.activeSelf);
                // The lambda reads the _lastGO field when it runs. Because the 3 s interval
                // exceeds the 0.8 s delay, the field still refers to the object toggled here.
                StartCoroutine(Utilities.DelayAction(0.8f, () => _lastGO.SetActive(!_lastGO.activeSelf)));

                _startTime = Time.time;
            }
        }

        /// <summary>
        /// Inserts thousands separators with a regex. The lazy first group takes the fewest leading
        /// digits that let the rest split into groups of three before an optional decimal part:
        /// "1234567" gives "1", "234", "567" and returns "1,234,567", while "123456" returns
        /// "123,456".
        /// </summary>
        private string convNum(string num)
        {
            string key = string.Empty;
            Regex re = new Regex(@"(\d+?)(\d{3})*(\.\d+|$)");
            Match match = re.Match(num);
            key += match.Groups[1].Value;
            for (int i = 0; i < match.Groups[2].Captures.Count; i++) key += "," + match.Groups[2].Captures[i].Value;
            key += match.Groups[3].Value;
            return key;
        }

        /// <summary>
        /// Places the m_Me object on the chosen item, waits delay, hides the item sprite and sets
        /// the Animator's SelectFinish flag. After 0.5 s it shows this value and the values of
        /// every item still in m_items.
        /// </summary>
        private IEnumerator showMe(GameObject btn, int money, float delay)
        {
            m_Me.transform.position = btn.transform.position;
            yield return new WaitForSeconds(delay);
            btn.GetComponent<UISprite>().enabled = false;
            m_entity.GetComponent<Animator>().SetBool("SelectFinish", true);
            yield return new WaitForSeconds(0.5f);

            showOneMoney(btn, money);
            showLeftMoney();
        }

        /// <summary>
        /// Reveals the mermaid after three misses. It takes the values left for the unpicked items
        /// and starts showMe, with a 1 s delay, on the first item whose value equals the maximum.
        /// </summary>
        private void showMeNotFound()
        {
            List<int> newList = countLeftData();
            for(int m = 0;m<m_items.Count;m++)
            {
                if(newList[m] == m_eachDatas.GetMaxData())
                {
                    StartCoroutine(showMe(m_items[m], newList[m], 1));
                    break;
                }
            }
        }

        /// <summary>
        /// Hides the item sprite and pops its money label in full colour.
        /// </summary>
        private void showOneMoney(GameObject btn,int money)
        {
            btn.GetComponent<UISprite>().enabled = false;
            GameObject label = btn.transform.FindChild("money").gameObject;
            label.GetComponent<UILabel>().color = unAlphaColor;
            StartCoroutine(moneyScale(label, money));
        }

        /// <summary>
        /// Pops a label from zero scale to 1.04 in 0.4 s, then settles it at 1 in 0.1 s. With
        /// showBonus set, it also enables the sibling Bonus label.
        /// </summary>
        private IEnumerator moneyScale(GameObject label, int money,bool showBonus = false)
        {
            label.transform.localScale = new Vector3(0, 0, 0);
            label.GetComponent<UILabel>().text = "$" + money;
            iTween.ScaleTo(label, new Vector3(1.04f, 1.04f, 1), 0.4f);
            yield return new WaitForSeconds(0.4f);
            iTween.ScaleTo(label, new Vector3(1, 1, 1), 0.1f);

            if (showBonus) label.transform.parent.FindChild("Bonus").gameObject.GetComponent<UILabel>().enabled = true;
        }

        /// <summary>
        /// Resets an item for a new round: visible sprite "Item" plus id, empty money text and a
        /// hidden Bonus label.
        /// </summary>
        private void replaceIcon(GameObject button, int id)
        {
            button.GetComponent<UISprite>().enabled = true;
            button.GetComponent<UISprite>().spriteName = "Item" + id;
            button.transform.FindChild("money").gameObject.GetComponent<UILabel>().text = string.Empty;
            button.transform.FindChild("Bonus").gameObject.GetComponent<UILabel>().enabled = false;
        }

        /// <summary>
        /// Reveals the values of the unpicked items, pairing m_items[k] with countLeftData()[k].
        /// The values are dimmed when the round ended without a find and shown with Bonus labels
        /// after a find.
        /// </summary>
        private void showLeftMoney()
        {
            List<int> newList = countLeftData();
            for (int k = 0;k<m_items.Count;k++)
            {
                m_items[k].GetComponent<UISprite>().enabled = false;
                GameObject label = m_items[k].transform.FindChild("money").gameObject;

                if (!m_hasFoundMe)
                {
                    label.GetComponent<UILabel>().color = alphaColor;
                    StartCoroutine(moneyScale(label, newList[k]));
                }
                else
                {
                    label.GetComponent<UILabel>().color = unAlphaColor;
                    StartCoroutine(moneyScale(label, newList[k],true));
                }
            }
        }

        /// wait Me fly down
        private IEnumerator waitMeAnimFinish(GameObject btn, int money, float duration)
        {
            // Waits for the given duration, then writes the value onto the item and dims it unless
            // she was found.
            yield return new WaitForSeconds(duration);
            btn.GetComponent<UISprite>().enabled = false;
            btn.transform.FindChild("money").gameObject.GetComponent<UILabel>().text = "$" + money;
            GameObject label = btn.transform.FindChild("money").gameObject;
            if (!m_hasFoundMe) label.GetComponent<UILabel>().color = alphaColor;
            moneyScale(label, money);
        }

        private List<int> countLeftData()
        {
            // If no entry matches the GetMaxData result, one entry is overwritten with it. The
            // random index starts at the number of picks already used, so only unrevealed entries
            // change: with 3 picks spent and 5 entries, ramNum is 3 or 4.
            bool isFind = false;
            foreach (int n in m_eachDatas) {
                if (n == m_eachDatas.GetMaxData()) {
                    isFind = true;
                    break;
                }
            }

            int ramNum;
            if (!isFind)
            {
                Debug.Log("Data didn't contain Me");
                ramNum = UnityEngine.Random.Range(TOTAL_SEL_NUM - m_leftNum, m_eachDatas.Count);
                Debug.Log("chage place to Me : " + ramNum);
                m_eachDatas[ramNum] = m_eachDatas.GetMaxData();
            }

            List<int> newList = new List<int>();
            foreach (int i in m_eachDatas) newList.Add(i);
            // Drops the already revealed entries from the front, since picks consumed the data in
            // order. With 5 entries and 3 picks, the 2 values left pair with the 2 remaining
            // items.
            for (int k = 0; k < (TOTAL_SEL_NUM - m_leftNum); k++) newList.RemoveAt(0);
            return newList;
        }

        /// <summary>
        /// Called by the entity animation's end event. It fills the dialog with the comma-grouped
        /// TotalPayout and the found or not-found text, then opens the dialog with its scale tween.
        /// </summary>
        private void endAnim(GameObject obj)
        {
            GameObject winLabel = m_resultDlg.transform.FindChild("winMoney").gameObject;
            string num = convNum("" + _result.TotalPayout);
            winLabel.GetComponent<UILabel>().text = "$" + num;

            string desc = string.Empty;
            if (m_hasFoundMe) desc = find_DESC;
            else desc = unfind_DESC;
            m_resultDlg.transform.FindChild("resultDescribe").gameObject.GetComponent<UILabel>().text = desc;

            m_resultDlg.SetActive(true);
            m_resultDlg.GetComponent<TweenScale>().PlayForward();
        }

        private void slotEnd(GameObject obj)
        {
            ExitMiniGame();
        }

        /// <summary>
        /// Spawns the water effect under the effect camera at a fixed local point. Assigning
        /// transform.parent keeps the world transform, so the prefab's own localScale is saved
        /// first and restored afterwards.
        /// </summary>
        private void fallWater(GameObject obj)
        {
            GameObject waterGO = GameObject.Instantiate(m_fallWaterEff) as GameObject;
            Vector3 scale = waterGO.transform.localScale;
            waterGO.transform.parent = m_effCamera.transform;
            waterGO.transform.localPosition = new Vector3(0,-154, -1);
            waterGO.transform.localScale = scale;
        }

        /// <summary>
        /// Plays the slot entry animation, closes the dialog, fades the background out and stops
        /// the entity Animator. After a find, it sends ach_callback with 13 and 1 three seconds
        /// later. The exit itself comes from slotEnd when the slot animation raises its event.
        /// </summary>
        private void backGame(GameObject button)
        {
            Animation anim = _gameMain.GetComponent<Animation>();
            anim.Play("slotInAnim");
            m_resultDlg.SetActive(false);
            StartCoroutine(revBlack());
            m_entity.GetComponent<Animator>().enabled = false;
            if (m_hasFoundMe) StartCoroutine(Utilities.DelayAction(3.0f, () => 
                Messenger.Broadcast<int,long>("ach_callback",13,1L)
                ));
        }

        /// <summary>
        /// Reverses delayDown: it fades the background out, and 1 s later re-enables the bottom
        /// buttons, fades the bar in and hides the background.
        /// </summary>
        private IEnumerator revBlack()
        {
            _miniGameBG.GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(1.0f);
            SlotBase.Inst.EnableBottomBts();
            changeBar(_bottom, true);
            _miniGameBG.SetActive(false);
        }
    }
}
