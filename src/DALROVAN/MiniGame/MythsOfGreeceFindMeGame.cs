/*
 * Runs a pick-three bonus round after a spin: each tile of type 10 in the visible rows gets a
 * bonus sprite that flies to the centre, then five shuffled icons are offered and the player opens
 * up to three. Picks consume the values in _result.ListData in order, whatever icon is clicked. A
 * pick whose value equals what Utilities.GetMaxData returns for those values finds Aphrodite and
 * multiplies the win. After a find or the third miss, the remaining values are revealed on the
 * unopened icons, and Animator and Animation events drive the result dialog and the exit. The
 * per-round m_ fields are reset by the last bonus coroutine before listeners are attached.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{

public class MythsOfGreeceFindMeGame : MiniGame {

public GameObject _bonusPrefeb;
public GameObject _gameMain; public GameObject _bottom;
/// <summary>
/// Picks allowed per round; m_leftNum counts down from it, and their difference is how many values
/// of m_eachDatas have been consumed.
/// </summary>
private int TOTAL_SEL_NUM = 3; public GameObject m_entity; public GameObject m_resultDlg;
private int m_leftNum = 3;
private List<int> m_eachDatas = new List<int>();
private List<int> m_openedItem = new List<int>(); public GameObject m_Me; public GameObject m_clickEff; public GameObject m_fallWaterEff; public GameObject m_effCamera;
private UILabel m_label;
/// <summary>
/// m_items holds unopened icons in Item1..Item5 order; clicked ones are removed so index i lines up
/// with countLeftData()[i].
/// </summary>
private bool m_hasFoundMe; private List<GameObject> m_items = new List<GameObject>();
/// <summary>
/// Buttons clicked without finding Aphrodite, in click order, so entry i matches
/// _result.ListData[i]; cleared only in slotEnd.
/// </summary>
private List<GameObject> _listClickedButtons = new List<GameObject>();
private string find_DESC = "CONGRATULATIONS! YOU FOUND THE APHRODITE";
private string unfind_DESC = "YOU DIDN'T FIND THE APHRODITE";
private Color alphaColor = new Color(0.5f, 0.5f, 0.5f, 0.8f);
private Color unAlphaColor = new Color(1f, 1f, 1f, 1f);
protected override void Awake()
{
base.Awake(); _resuldId = MiniGameResultId.MythsOfGreece_FindMe;
}
protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
{
if (!base.OnMiniGameResult(result, next)) return false;
StartCoroutine(delayDown());
for (int i = 0; i < 5; i++)
{
for (int j = 0; j < 3; j++)
{
// Items 2 to 4 of each reel are the three visible rows.
ReelItem reelItem = SlotBase.Inst._reelArray[i].items[2 + j];
int tileType = reelItem.GetTileType();
if (tileType == 10)
{ reelItem.ShowChoice(0.5f, null);
// Row j maps to line data (2 + j) % 3, so j = 0, 1, 2 reads rows 2, 0, 1, and index 1 + i is reel
// i's position in that row.
List<Vector3> dataGroup = SlotBase.Inst.ListLineData[((2 + j) % 3)];
Vector3 tempVec = dataGroup[1 + i];
GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this._bonusPrefeb);
gameObject.transform.parent = this._gameRoot.transform.parent.transform;
gameObject.transform.localPosition = new Vector3(tempVec.x, tempVec.y, tempVec.z);
gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
this._listReelItems.Add(gameObject);}
}
} Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "StartFishMiniGame", false);
InitBonusAnimation();
return true;
}
private IEnumerator delayDown()
{ yield return new WaitForSeconds(1.3f);
Animation anim = this._gameMain.GetComponent<Animation>();
anim.Play("slotOutAnim");
SlotBase.Inst.DisEnableBottomBts();
changeBar(_bottom,false);
}
private void changeBar(GameObject bottom, bool isShow)
{
// The first call adds a 2-second 0-to-1 alpha tween; when hiding, tweenFactor is set to 1 first so
// the reverse fades from fully visible instead of starting at 0.
if (!bottom.GetComponent<TweenAlpha>())
{
TweenAlpha ta = bottom.AddComponent<TweenAlpha>();
ta.from = 0;
ta.to = 1;
ta.duration = 2;
if (isShow) ta.PlayForward();
else
{
ta.tweenFactor = 1f;
ta.PlayReverse();
}
}
else
{
if (isShow) bottom.GetComponent<TweenAlpha>().PlayForward();
else bottom.GetComponent<TweenAlpha>().PlayReverse();
}
}
private IEnumerator BonusHotweenAnim(Transform tf, int index)
{
Vector3 moveTo = new Vector3(0f, 0f, 1f);
TweenParms parms = new TweenParms().Prop("localPosition", (object)moveTo).Ease(EaseType.Linear);
parms.Prop("localScale", (object)new Vector3(0.86f, 0.86f, 1f)).Ease(EaseType.Linear);
HOTween.To(tf, 1f, parms);
yield return new WaitForSeconds(1f);
// Only the coroutine for the last list index sets up the pick round, after its second of movement;
// with no bonus sprites the round is never set up.
if (index == this._listReelItems.Count - 1)
{
m_entity.SetActive(true);
m_eachDatas.Clear();
m_leftNum = TOTAL_SEL_NUM;
m_label = m_entity.transform.FindChild("Under/leftNum").GetComponent<UILabel>();
m_label.text = string.Empty + m_leftNum;
m_items.Clear();
m_openedItem.Clear();
m_hasFoundMe = false;
m_entity.GetComponent<Animator>().SetBool("SelectFinish", false);
m_entity.GetComponent<Animator>().enabled = true;
List<int> ids = new List<int>{ 1, 2, 3, 4, 5 };
List<int> newList = shulffList(ids);
for (int i = 0; i < 5; ++i)
{
GameObject obj = m_entity.transform.FindChild("Item" + (i + 1)).gameObject;
replaceIcon(obj, newList[i]);
m_items.Add(obj);
} m_entity.GetComponent<Animator>().Play("PreFindMe");
yield return new WaitForSeconds(0.05f);
DisposeAllListReelItems();
addListener();
for (int i = 0; i < _result.ListData.Count; ++i)
{
Debug.Log("add Data: " + _result.ListData[i]); m_eachDatas.Add(_result.ListData[i]);
} yield return new WaitForSeconds(4f);
_miniGameBG.SetActive(true);
if (_miniGameBG.GetComponent<TweenAlpha>() != null) _miniGameBG.GetComponent<TweenAlpha>().PlayForward();
}
}
private void InitBonusAnimation()
{
for (int i = 0; i < _listReelItems.Count; ++i) if (_listReelItems[i] != null) StartCoroutine(BonusHotweenAnim(_listReelItems[i].transform, i));
}
/// <summary>
/// Builds a random permutation by inserting each element at a random slot from 0 to the current
/// count inclusive, since Random.Range with ints excludes its upper bound; for {1, 2}, 2 lands
/// before or after 1.
/// </summary>
private List<int> shulffList(List<int> orgList)
{
List<int> outList = new List<int>();
foreach (int i in orgList) outList.Insert(UnityEngine.Random.Range(0, outList.Count + 1), i); return outList;
}
private void addListener()
{
for (int i = 0; i < 5; ++i) UIEventListener.Get(m_items[i]).onClick = buttonClick;
UIEventListener.Get(m_resultDlg.transform.FindChild("returnGameBtn").gameObject).onClick = backGame;
AnimEventListener.Get(m_entity).onEndAnim = endAnim;
AnimEventListener.Get(m_entity).onMiddleAnim = fallWater;
AnimEventListener.Get(_gameMain).onSlotAnim = slotEnd;
}
private void buttonClick(GameObject button)
{ if (m_hasFoundMe) return; if (m_leftNum > 0)
{
// Removing the handler stops the same icon from being counted twice.
UIEventListener.Get(button).onClick = null;
Debug.Log(button.name); m_leftNum--;
m_label.text = string.Empty + m_leftNum;
_listClickedButtons.Add(button);
m_items.Remove(button);
Utilities.PlayEffect(button, m_clickEff, true);
// The index is the number of picks made before this one: with TOTAL_SEL_NUM 3, the first click
// leaves m_leftNum at 2 and reads index 0, the third reads index 2.
int money = m_eachDatas[TOTAL_SEL_NUM - (m_leftNum + 1)];
Debug.Log("Pick money is : " + money);
if (money == Utilities.GetMaxData(m_eachDatas))
{
Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "FoundFish", false);
Debug.Log("Found Me!");
m_hasFoundMe = true;
// The finding button leaves _listClickedButtons so showPreOpenButtons re-tweens only the earlier
// misses, whose list positions match their ListData indices.
_listClickedButtons.Remove(button);
money *= _result.Multiplier;
StartCoroutine(showMe(button, money, 0)); }
else
{
Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "NotFoundFish", false);
showOneMoney(button, money);
// After the third miss, Aphrodite is revealed on an unopened icon.
if (m_leftNum == 0) showMeNotFound();
}
}
}
private string convNum(string num)
{
string convStr = string.Empty;
// Group 1 lazily takes leading digits, group 2 captures each following block of three, and group 3
// a decimal part or the end; for "12345", group 1 first tries "1", cannot reach the end, and
// settles on "12" plus "345", giving "12,345".
Regex r = new Regex("(\\d+?)(\\d{3})*(\\.\\d+|$)");
Match s = r.Match(num);
convStr += s.Groups[1].Value;
for (int i = 0; i < s.Groups[2].Captures.Count; i++)
{ convStr = convStr + "," + s.Groups[2].Captures[i].Value; } convStr += s.Groups[3].Value;
return convStr;
}
//Show Aphrodite and the money, then the remaining money.
private IEnumerator showMe(GameObject btn, int money, float delay)
{ m_Me.transform.position = btn.transform.position; yield return new WaitForSeconds(delay);
btn.GetComponent<UISprite>().enabled = false; m_entity.GetComponent<Animator>().SetBool("SelectFinish", true); yield return new WaitForSeconds(0.5f);
showOneMoney(btn, money);
showLeftMoney();
// Only a find upgrades the earlier picks to multiplied values.
if (m_hasFoundMe) showPreOpenButtons();
}
// find the max money object, and show it.
private void showMeNotFound()
{ List<int> showDatas = countLeftData();
// Stops at the first unopened icon whose value matches GetMaxData and reveals Aphrodite there
// after 1 second, with the unmultiplied value.
for (int i = 0; i < m_items.Count; i++)
{
if (showDatas[i] == Utilities.GetMaxData(m_eachDatas))
{
StartCoroutine(showMe(m_items[i], showDatas[i], 1f));
break;
}
}
}
private void showOneMoney(GameObject btn, int money)
{ btn.GetComponent<UISprite>().enabled = false;
GameObject money_btn = btn.transform.FindChild("money").gameObject; money_btn.GetComponent<UILabel>().color = unAlphaColor;
StartCoroutine(moneyScale(money_btn, money, false));
}
private IEnumerator moneyScale(GameObject label, int money, bool showBonus = false)
{ label.transform.localScale = new Vector3(0, 0, 0);
label.GetComponent<UILabel>().text = "$" + money;
iTween.ScaleTo(label, new Vector3(1.04f, 1.04f, 1), 0.4f);
yield return new WaitForSeconds(0.4f); iTween.ScaleTo(label, new Vector3(1, 1, 1), 0.1f);
if (showBonus) label.transform.parent.FindChild("Bonus").gameObject.GetComponent<UILabel>().enabled = true;
}
private void replaceIcon(GameObject button, int id)
{ button.GetComponent<UISprite>().enabled = true;
button.GetComponent<UISprite>().spriteName = "Item" + id;
button.transform.FindChild("money").gameObject.GetComponent<UILabel>().text = string.Empty;
button.transform.FindChild("Bonus").gameObject.GetComponent<UILabel>().enabled = false;
}
private void showLeftMoney()
{ List<int> showDatas = countLeftData();
for (int i = 0; i < m_items.Count; i++)
{
m_items[i].GetComponent<UISprite>().enabled = false;
GameObject money_btn = m_items[i].transform.FindChild("money").gameObject;
// Without a find, remaining values are shown raw and dimmed by alphaColor; after a find they are
// multiplied, full colour and tagged Bonus.
if (!m_hasFoundMe)
{ money_btn.GetComponent<UILabel>().color = alphaColor;
StartCoroutine(moneyScale(money_btn, showDatas[i], false)); }
else
{
money_btn.GetComponent<UILabel>().color = unAlphaColor;
StartCoroutine(moneyScale(money_btn, showDatas[i] * _result.Multiplier, true));
}
} }
//show the multiplied value
private void showPreOpenButtons()
{ for (int i = 0; i < _listClickedButtons.Count; i++)
{
UILabel money = _listClickedButtons[i].transform.FindChild("money").GetComponent<UILabel>();
if (money != null)
{
// Counts the label up from the picked value to that value times Multiplier over 1 s, formatted as
// $#,##0.
HOTweenExt.TweenLabelLongNumber(money, (long)_result.ListData[i], (long)(_result.ListData[i] * _result.Multiplier), 1f,EaseType.EaseOutQuad, "$#,##0");
}
}
}
private List<int> countLeftData()
{
bool containMe = false;
// Checks whether any value equals GetMaxData's result before relying on it for placement.
foreach (int data in m_eachDatas)
{
if (data == Utilities.GetMaxData(m_eachDatas))
{
containMe = true;
break;
}
}
if (!containMe)
{
Debug.Log("Data didn't contain Me");
// Otherwise that value overwrites a random unconsumed slot, from the consumed count up to the last
// index, so it can appear on an unopened icon; m_eachDatas itself is changed.
int randomMyself = UnityEngine.Random.Range(TOTAL_SEL_NUM - m_leftNum, m_eachDatas.Count);
Debug.Log("chage place to Me : " + randomMyself);
m_eachDatas[randomMyself] = Utilities.GetMaxData(m_eachDatas);
}
List<int> leftDatas = new List<int>();
foreach (int data in m_eachDatas) leftDatas.Add(data);
// Drops the consumed values: after three picks from five values, two remain, matching the two
// icons left in m_items.
for (int i = 0; i < TOTAL_SEL_NUM - m_leftNum; i++) leftDatas.RemoveAt(0);
return leftDatas;
}
/// <summary>
/// Runs from the entity Animator's end event: fills the result dialog with the comma-formatted
/// total payout and the found or not-found text, then scales it in.
/// </summary>
private void endAnim(GameObject obj)
{ Debug.Log("Animation Finish");
GameObject moneyLabel = m_resultDlg.transform.FindChild("winMoney").gameObject;
string moneyStr = convNum(_result.TotalPayout + string.Empty);
moneyLabel.GetComponent<UILabel>().text = "$" + moneyStr;
string str = string.Empty;
if (m_hasFoundMe) str = find_DESC;
else str = unfind_DESC;
m_resultDlg.transform.FindChild("resultDescribe").gameObject.GetComponent<UILabel>().text = str;
m_resultDlg.SetActive(true);
m_resultDlg.GetComponent<TweenScale>().PlayForward();
}
/// <summary>
/// Called by the slot animation event on _gameMain; clears the click list before leaving the mini
/// game.
/// </summary>
private void slotEnd(GameObject obj)
{
_listClickedButtons.Clear();
ExitMiniGame();
}
private void fallWater(GameObject obj)
{ GameObject fallWater = Instantiate(m_fallWaterEff) as GameObject; Vector3 scale = fallWater.transform.localScale;
fallWater.transform.parent = m_effCamera.transform;
fallWater.transform.localPosition = new Vector3(0, -154f, -1f);
fallWater.transform.localScale = scale;
}
private void backGame(GameObject button)
{
Animation anim = _gameMain.GetComponent<Animation>();
anim.Play("slotInAnim");
SlotBase.Inst.EnableBottomBts();
changeBar(_bottom, true); m_resultDlg.SetActive(false);
StartCoroutine(revBlack());
m_entity.GetComponent<Animator>().enabled = false;
// A find sends an achievement callback after 2 seconds.
if (m_hasFoundMe) StartCoroutine(Utilities.DelayAction(2f, () => Messenger.Broadcast<int, long>("ach_callback", 17, 1L)));
}
private IEnumerator revBlack()
{ _miniGameBG.GetComponent<TweenAlpha>().PlayReverse();
yield return new WaitForSeconds(0.5f);
_miniGameBG.SetActive(false);
}

}

}
