/*
 * Starts free play after a spin: each visible tile of type 9 is highlighted and gets a bonus
 * sprite that flies to the centre, grows, then shrinks away. When the coroutine for the last
 * sprite finishes, the sprites are destroyed, the bottom buttons are disabled, and the free-play
 * result and free-spin objects appear. Two seconds later the free-game effect shows and the mini
 * game exits.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{

public class MythsOfGreeceFreePlayGame : MiniGame
{
[SerializeField]
private GameObject _fxCamera;
[SerializeField]
private GameObject _freeSpinObject; public GameObject _bonusPrefeb;
[SerializeField]
private GameObject _bottom;
protected override void Awake()
{
base.Awake(); _resuldId = MiniGameResultId.MythsOfGreece_FreePlay;
}
protected override bool OnMiniGameResult(IMiniGameResult result, Action next)
{
if (!base.OnMiniGameResult(result, next)) return false;
// Restores normal time scale, since the WaitForSeconds delays below run on scaled time.
Time.timeScale = 1f;
int num = 0;
for (int i = 0; i < 5; i++)
{
for (int j = 0; j < 3; j++)
{
ReelItem reelItem = SlotBase.Inst._reelArray[i].items[2 + j];
int tileType = reelItem.GetTileType();
if (tileType == 9)
{
reelItem.ShowChoice(0.5f, null);
// Row j reads line-data row (2 + j) % 3, so j = 0, 1, 2 gives rows 2, 0, 1, and index 1 + i gives
// reel i's position.
List<Vector3> dataGroup = SlotBase.Inst.ListLineData[((2 + j) % 3)];
Vector3 tempVec = dataGroup[1 + i];
num++;
GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this._bonusPrefeb);
gameObject.transform.parent = this._gameRoot.transform.parent.transform;
gameObject.transform.localPosition = new Vector3(tempVec.x, tempVec.y, tempVec.z);
gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
this._listReelItems.Add(gameObject);}
}
} Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "Exact3Parrot", false);
InitBonusAnimation();
return true;
}
private void InitBonusAnimation()
{
for (int i = 0; i < _listReelItems.Count; ++i) if (_listReelItems[i] != null) StartCoroutine(BonusHotweenAnim(_listReelItems[i].transform, i));
}
private IEnumerator BonusHotweenAnim(Transform tf, int index)
{
Vector3 moveTo = new Vector3(0f, 0f, 1f);
TweenParms parms = new TweenParms().Prop("localPosition", (object)moveTo).Ease(EaseType.Linear);
parms.Prop("localScale", (object)new Vector3(0.86f, 0.86f, 1f)).Ease(EaseType.Linear);
HOTween.To(tf, 1f, parms);
yield return new WaitForSeconds(1.1f);
// After the 1-second move plus a short margin, each sprite shrinks to nothing over 0.5 s.
TweenParms parms1 = new TweenParms().Prop("localScale", (object)new Vector3(0f, 0f, 0f)).Ease(EaseType.Linear);
HOTween.To(tf, 0.5f, parms1);
yield return new WaitForSeconds(0.6f);
// Only the last index's coroutine ends the round, once every sprite has shrunk.
if (index == this._listReelItems.Count - 1)
{
DisposeAllListReelItems();
Action endAction = () =>
{ SlotBase.Inst.DisEnableBottomBts();
_bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
_freeSpinObject.SetActive(true);
SlotBase.Inst.SetFreePlay(0);
Messenger.Broadcast<int, int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 0, 0, false);
StartCoroutine(Utilities.DelayAction(2f, () =>
{
_fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(true);
this.ExitMiniGame();
}));
};
endAction.Invoke();
}
}

}

}
