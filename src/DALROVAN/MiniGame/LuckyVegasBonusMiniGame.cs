/*
 * Runs the bonus-token mini game. When a matching result arrives, it finds every tile of type 10
 * on the 5 by 3 board, fades those tiles out and places a bonus piece over each. The pieces flip
 * one at a time. The animation's middle event shows the piece's value and a gold burst. Its end
 * event adds that value to the running win, fades the board tile back in as type 11 and starts the
 * next flip. After the last flip it rewrites type 11 to 12 in the result matrix and returns
 * control through ExitMiniGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Data;
using Holoville.HOTween;

namespace DALROVAN.MiniGame
{
	public class LuckyVegasBonusMiniGame : MiniGame
	{
		[SerializeField] private GameObject bonusPrefeb;
		[SerializeField] private GameObject bonusMiniGame;
		[SerializeField] private GameObject bonusCoinPrefeb;	//bonus打开后飞出的金币
		[SerializeField] private Sprite spr2;
		[SerializeField] private UILabel winLabel;

		[SerializeField] private float fadeDuring = 0.5f;	//棋子淡出效果的持续时间
		[SerializeField] private float fadeOutTime = 0.2f;	//	棋子消失的持续时间
		
		/// <summary>
		/// Bonus pieces placed over the board in reel-then-row scan order; the piece at index n is
		/// flipped as step n.
		/// </summary>
		private List<GameObject> bonusGameObject = new List<GameObject>();
		/// <summary>
		/// Board tiles under each bonus piece, kept parallel to bonusGameObject so that one
		/// finishNum addresses both lists.
		/// </summary>
		private List<GameObject> itemsGameObject = new List<GameObject>();	//装含有bonus棋子的父节点（即棋盘上的棋子）
		/// <summary>
		/// Number of flips to run, taken from the length of the result's ListData rather than from
		/// how many pieces the scan found.
		/// </summary>
		private int wildCount;
		/// <summary>
		/// Count of finished flips; it is also the ListData index of the value added at each end
		/// event.
		/// </summary>
		private int finishNum = 0;
		/// <summary>
		/// Separate counter for the middle events, so the label shown and the amount added read the
		/// same ListData entry when the events arrive in order.
		/// </summary>
		private int labelIndex = 0;
		private int winTokens = 0;
		private Texture2D backSpr;
		private GameObject gold;
		//hotween
		public int tweenWinBase = 0;
		
		
		protected override void Awake ()
		{
			base.Awake();
			this._resuldId = MiniGameResultId.LuckyVegas_BonusToken;
		}		
		
		protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
		{
			if(false == base.OnMiniGameResult(result, next)) return false;

			gold = Resources.Load("Vfx/gold", typeof(GameObject)) as GameObject;
			
			// These are reset for each result, since the component stays subscribed and comes back
			// here for every matching result.
			this.finishNum = 0;
			this.labelIndex = 0;
			winTokens = 0;
			this.wildCount = result.ListData.Count;
			
			this.bonusGameObject.Clear();
			this.itemsGameObject.Clear();

			this.GetMiniGameIconItemPos();	//获取Minigame时bonus的棋子位置
			StartCoroutine(this.PalyRotationAnim(this.bonusGameObject[0] ));

			// Start minigame;
			DALROVANAnalyticsKitBase.Instace().LogEvent("minigame_name", new Dictionary<string, string>() { {"value", "VegasBonus"}});

			return true;
		}


		//计算在Minigame时bonus棋子的位置
		void GetMiniGameIconItemPos()
		{
			int num = 0;
			for(int i = 0; i < 5; i++)
			{
				for(int j = 0; j < 3; j++)
				{
					ReelItem reelItem = SlotBase.Inst._reelArray[i].items[j + 2];
					int index = reelItem.GetTileType();
					if(10 == index)
					{
						List<Vector3> item = SlotBase.Inst.ListLineData[(j + 2) % 3];
						Vector3 pos = item[i + 1];
						
						GameObject go = GameObject.Instantiate(this.bonusPrefeb) as GameObject;
						go.gameObject.name = "bonusGo" + j;
						go.transform.parent = this.bonusMiniGame.transform;
						go.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
						
						go.transform.localScale = new Vector3(1, 1, 1);
						go.SetActive(true);
						
						this.bonusGameObject.Add(go);
						
						Transform t = reelItem.gameObject.transform.FindChild("Shape");
						// The board tile's Shape child fades out so only the bonus piece shows;
						// BonusAnimEndCallback fades it back in later.
						ItemTweenAlpha(t.gameObject, 1.0f, 0.0f, this.fadeOutTime);
						this.itemsGameObject.Add(reelItem.gameObject);
						
						num++;
					}
				}
			}
		}
		
		//minigame时bonus棋子动画结束时回调
		private void BonusAnimEndCallback(GameObject go)
		{
			Destroy(go);
			// The tween starts from the previous total. For example, ListData {2, 5} with
			// BonusPayout 100 counts 0 to 200 after the first flip, then 200 to 700 after the
			// second.
			tweenWinBase = winTokens;
			winTokens += this._result.ListData[finishNum] * this._result.BonusPayout;
			TweenWin(winTokens, EaseType.EaseOutQuad);

			//替换棋盘上的相应棋子
			ReelItem reelItem1 = this.itemsGameObject[finishNum].GetComponent<ReelItem>();
			this.itemsGameObject[finishNum].SetActive(true);
			Transform t1 = this.itemsGameObject[finishNum].transform.FindChild("Shape");
			ItemTweenAlpha(t1.gameObject, 0.0f, 1.0f, this.fadeDuring);
			reelItem1.SetTileType(11);

			finishNum++;
			// If more pieces remain, flip the next one; once all are done, wait one second before
			// rewriting the matrix and exiting.
			if(finishNum < wildCount)
				StartCoroutine(this.PalyRotationAnim(this.bonusGameObject[finishNum] ));
			else if(finishNum == wildCount)
			{
				StartCoroutine(Utilities.DelayAction(1.0f, () => {
					ReplaceBonusIconWithWild();
					this.ExitMiniGame();

					DALROVANAnalyticsKitBase.Instace().LogEvent("minigame_wins", new Dictionary<string, string>() { {"value", winTokens.ToString()}});
				}));
				
			}
		}

		private void ReplaceBonusIconWithWild()
		{
			// Here the matrix is indexed [row, reel], 3 by 5. Entries are decoded with
			// PANDORA_ICON_GET_ID before the comparison, and matching cells are overwritten with
			// the plain value 12.
			short[,] array = SlotBase.Inst.ResultMatrix;
			for(int i = 0; i < 3; i++)
			{
				for(int j = 0; j < 5; j++)
				{
					int iconID0 = PandoraConst.PANDORA_ICON_GET_ID(array[i, j]);
					if(iconID0 == 11)
						array[i, j] = 12;
				}
			}
		}

		IEnumerator BonusAnimEndCallback()
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		//hotween动画
		public void TweenWin(int val, EaseType easeType)
		{
			// HOTween animates the public field by its name string, so tweenWinBase must stay
			// public under that name. Over 0.5 seconds, each update writes it to winLabel with
			// thousands separators, for example 12345 as 12,345.
			TweenParms p = new TweenParms().Prop("tweenWinBase", val)
				.Ease(easeType)
				.OnUpdate(()=>winLabel.text = tweenWinBase.ToString("#,##0"));
			HOTween.To(this, 0.5f, p);
		}   

		IEnumerator PalyRotationAnim(GameObject go)
		{
			Messenger.Broadcast<string, bool>("GAME_MSG_PLAY_SOUND", "AppearBonus", false);

			AnimEventListener.Get(go).onMiddleAnim = this.SetBonusLabelCallback;
			// The cast selects the BonusAnimEndCallback overload that matches the delegate, not
			// the coroutine with the same name.
			AnimEventListener.Get(go).onEndAnim = (AnimEventListener.VoidDelegate)this.BonusAnimEndCallback;
			
			Animation anim = go.GetComponent<Animation>();
			anim.Play("bonusRotaeX180");
			
			yield return null;
		}
		
		//在动画执行一半时，显示label
		private void SetBonusLabelCallback(GameObject go)
		{
			Transform t = go.transform.FindChild("label");
			t.gameObject.SetActive(true);
			
			UILabel label = t.gameObject.GetComponent<UILabel>();	//在该节点下的子节点
			// This is the same amount the end event adds: the ListData entry times BonusPayout.
			int val = this._result.ListData[labelIndex] * this._result.BonusPayout;
			label.text = val.ToString("#,##0");
			labelIndex++;
			
			UI2DSprite img = go.GetComponent<UI2DSprite>();
			img.material = MaterialMan.Instance().DefalutMaterial;
			img.sprite2D = this.spr2;
			
			GameObject goc =  GameObject.Instantiate(gold) as GameObject;    //添加碎片爆炸效果
			goc.transform.parent = go.transform;
			goc.transform.localPosition = Vector3.zero;
			goc.transform.localScale = new Vector3(100, 100, 100);
			goc.SetActive(true);
			Utilities.PlayEffect(go, goc, false, 1.0f, null, true);
		}
		
		//棋子渐变
		private void ItemTweenAlpha(GameObject go, float from, float to, float during)
		{
			// Each call adds a new TweenAlpha instead of reusing one, so every fade is a separate
			// component on the object.
			TweenAlpha t = go.AddComponent<TweenAlpha>();
			t.from = from;
			t.to = to;
			t.duration = during;
			t.PlayForward();
		}
		
		
		//飞金币
		private IEnumerator FlyMiniGameCoin(int _winCoins, int which, Transform startPos, Transform endPos, GameObject coinPrefab, float startCurve = 0.27f, float endCurve = 0.22f, float flyTime = 0.8f, float endSize = 0.7f)
		{
			GameObject coin = GameObject.Instantiate(coinPrefab) as GameObject;
			// Earlier coins draw above later ones: with _winCoins 5, coin 1 gets order 5 and coin
			// 5 gets order 1.
			coin.GetComponent<Renderer>().sortingOrder = _winCoins + 1 - which;
			coin.transform.parent = startPos;
			Vector3 backScale = new Vector3(coin.transform.localScale.x, coin.transform.localScale.y, coin.transform.localScale.z);
			coin.transform.localPosition = Vector3.zero;
			coin.AddComponent<PauseTween>();
			Vector3[] path = new Vector3[4];
			path[0] = startPos.transform.position;
			path[3] = endPos.transform.position;
			float dist = Vector3.Distance(path[0], path[3]);
			// The two inner path points sit at 27% and 68% along the straight line. They are
			// pushed right by dist times startCurve and left by dist times endCurve, which gives
			// an S-shaped flight.
			path[1] = Vector3.Lerp(path[0], path[3], 0.27f) + Vector3.right * dist * startCurve;
			path[2] = Vector3.Lerp(path[0], path[3], 0.68f) + Vector3.left * dist * endCurve;
			iTween.MoveTo(coin, iTween.Hash("path", path, "time", flyTime, "easetype", iTween.EaseType.easeInOutSine));
			iTween.ScaleTo(coin, backScale * 1.3f, 0.15f);
			iTween.ScaleTo(coin, iTween.Hash("scale", backScale, "time", 0.1f, "delay", 0.15f, "easetype", iTween.EaseType.easeInQuad));
			// The scale pops to 1.3 times over 0.15 s, returns over 0.1 s, then shrinks to endSize
			// over the last 4/15 of the flight. With flyTime 0.8, the shrink starts at about 0.59
			// s.
			iTween.ScaleTo(coin, iTween.Hash("scale", backScale * endSize, "time", flyTime * 4.0f / 15.0f, "delay", flyTime * 11.0f / 15.0f, "easetype", iTween.EaseType.easeOutQuad));
			// The coin is destroyed 0.1 s before flyTime ends, so with the defaults it disappears
			// at 0.7 s.
			yield return GameClock.WaitForSeconds(this, flyTime - 0.1f);
			coin.GetComponent<Renderer>().sortingOrder = 0;
			Destroy(coin);
		}
	}
}
