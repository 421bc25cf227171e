/*
 * Runs the lighten mini game over a row of boxes. At startup it finds the boxes by child name,
 * records their original placement and lights the number saved from the last session. When a
 * matching result arrives, it finds the first board tile of type 16 or above and clones it over
 * that cell. The clone flies through thunkPos onto the box chosen by BonusPayout; that box then
 * lights and the tile becomes type 11. Lighting the last box plays a win effect counting up to
 * TotalPayout and clears every box; any other count just returns control.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
	public class LuckyVegasLighten : MiniGame 
	{
		private const byte PANDORA_ICON_VEGAS_LETTER_BASE = 17;
		
		[SerializeField] private UILabel _mainWinLabel;
		[SerializeField] private GameObject _pfxBox;
	    [SerializeField] private GameObject thunkPos;

		[SerializeField] private GameObject _effectPrefeb;
		[SerializeField] private GameObject _effectCamera;
		
		/// <summary>
		/// How many boxes are lit. It is loaded in Start, then replaced by the result's
		/// BonusPayout, clamped to the box count.
		/// </summary>
		private int _nStart;
		
		private ReelItem _bonusItem;
		private GameObject _bonusGameObject;
		private GameObject _effectParticleGO;
		private UILabel _MinigameWinLabel;
		

		private List<GameObject> _listBoxs = new List<GameObject>();
		/// <summary>
		/// Original local position, scale and rotation of each box, kept parallel to _listBoxs by
		/// index.
		/// </summary>
		private List<Vector3> _listOriginPosition = new List<Vector3>();
		private List<Vector3> _listOriginScale = new List<Vector3>();
        private List<Vector3> _oldRotationList = new List<Vector3>();
		
		//hotween
		public int tweenWinBase = 0;
		
		protected override void Awake ()
		{
			base.Awake();
			this._resuldId = MiniGameResultId.LuckyVegas_Lighten;

            this._listOriginPosition.Clear();
            this._listOriginScale.Clear();
            this._oldRotationList.Clear();
            this._listBoxs.Clear();
		}

        void Start()
        {
            // The saved count comes from the server's persistent data when that has arrived,
            // otherwise from local game data; negative values become 0.
            if(SlotProtoHandler._getDataAck != null)
                _nStart = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "Vegas_BoxCount");
            else
                _nStart = (int)DataManager.Instance.GetGameDataLong(DataKeys.VegasC_S2);
            if(_nStart < 0)
                _nStart = 0;
            for(int i = 0; i < this._gameRoot.transform.childCount; ++i) 
            {
                // Each child is looked up by the i-th character of the string "vegas" as its name,
                // and the scan stops at the first one missing, so box order follows those letters.
                Transform t = _gameRoot.transform.FindChild(("vegas" [i]).ToString());
                if(t != null)
                {
                    this._listBoxs.Add(t.gameObject);
                    this._oldRotationList.Add(t.localRotation.eulerAngles);
                    var pos = new Vector3(t.localPosition.x, t.localPosition.y, t.localPosition.z);
                    this._listOriginPosition.Add(pos);
                    var scale = new Vector3(t.localScale.x, t.localScale.y, t.localScale.z);
                    this._listOriginScale.Add(scale);
                }
                else
                    break;
            
                // Boxes below the saved count start lit: a count of 2 shows the first two and
                // hides the rest.
                if(i < this._nStart)
                    t.gameObject.SetActive(true);
                else
                    t.gameObject.SetActive(false);
            }
        }
		
		protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
		{
			if(false == base.OnMiniGameResult(result, next)) return false;

			this._bonusGameObject = null;
			this._bonusItem = null;
			// Scans columns, then rows. The break leaves the row loop and the _bonusItem test ends
			// the column loop, so only the first match is used.
			for (int i = 0; i < 5 && this._bonusItem == null; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					ReelItem reelItem = SlotBase.Inst._reelArray[i].items[j + 2];
					int index = reelItem.GetTileType();
					// index + 1 > 16 holds for tile type 16 and above.
					if(index + 1 > 16) {
						this._bonusItem = reelItem;
						
						List<Vector3> item = SlotBase.Inst.ListLineData[(2 + j) % 3];
						Vector3 pos = item[1 + i];
						
						// The clone is a separate reel item with the same tile type, scaled to 160
						// and parented next to the game root, so the board tile itself does not
						// move.
						this._bonusGameObject = GameObject.Instantiate(SlotBase.Inst.ReelItemPrefab) as GameObject;
						if(this._bonusGameObject != null)
						{
							this._bonusGameObject.SetActive(false);
							this._bonusGameObject.transform.parent = SlotBase.Inst.GameRoot.transform.parent.transform;
							
							this._bonusGameObject.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
							this._bonusGameObject.transform.localScale = new Vector3(160, 160, 1);
							
							this._bonusGameObject.GetComponent<ReelItem>().SetTileType(index);
							this._bonusGameObject.GetComponent<ReelItem>().SetVisible();
						}
						break;
					}
				}
			}
			
			// If no tile qualifies, the mini game ends immediately and reports false.
			if(this._bonusItem == null) { this.ExitMiniGame(); return false; }
			this._bonusItem.ShowChoice(0.5f, null);
			StartCoroutine(this.BonusHotweenAnim());

			return true;
		}

		IEnumerator BonusHotweenAnim()
		{
			this._bonusGameObject.SetActive(true);
			
            _nStart = this._result.BonusPayout;
            // BonusPayout picks the target box counting from one: with 5 boxes, a payout of 3
            // targets _listBoxs[2], and a payout of 9 is clamped to 5.
            if(_nStart > this._listBoxs.Count)
                _nStart = this._listBoxs.Count;
			Transform t = this._listBoxs[_nStart - 1].transform;
			Vector3 moveTo = new Vector3(t.position.x, t.position.y, t.position.z);
			Vector3[] path = new Vector3[3];
			path[0] = this._bonusGameObject.transform.position;
			path[1] = thunkPos.transform.position + new Vector3(0, 0, 0);
			path[2] = moveTo;
			// Over one second the clone follows a curve through thunkPos to the box. It grows to
			// 350 in 0.45 s, shrinks to 110 in the remaining 0.55 s and turns to the box's stored
			// rotation.
			iTween.MoveTo(this._bonusGameObject, iTween.Hash("path", path, "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine));
			iTween.ScaleTo(this._bonusGameObject, iTween.Hash("scale", new Vector3(350, 350, 1), "time", 0.45f, "easetype", iTween.EaseType.linear));
			iTween.ScaleTo(this._bonusGameObject, iTween.Hash("scale", new Vector3(110, 110, 1), "time", 0.55f, "delay", 0.45f, "easetype", iTween.EaseType.easeOutCubic));
            iTween.RotateTo(this._bonusGameObject, iTween.Hash("rotation", this._oldRotationList[_nStart - 1], "time", 1.0f, "delay",0 , "easetype", iTween.EaseType.linear));

			// Waits for the flight to finish before showing the box and destroying the clone.
			yield return new WaitForSeconds(1.0f);

			t.gameObject.SetActive(true);
            DestroyImmediate(this._bonusGameObject);
			this._bonusGameObject = null;
			
			this._bonusItem.SetTileType(11);

			// Only a full row of boxes pays out through the finish sequence.
			if(this._nStart == this._listBoxs.Count)
				StartCoroutine(this.OnFinishMiniGame());
			else
			{
				this.ExitMiniGame();
			}
		}
		
		private void ResetVegas()
		{
			for(int i = 0; i < this._listBoxs.Count; ++i)
				this._listBoxs[i].SetActive(false);
		}

		IEnumerator OnFinishMiniGame()
		{
			// Timeline after the effect appears: the label stays blank for 2 s, then counts from 0
			// to TotalPayout over 3 s. The main label is set at 4.5 s and the effect label fades
			// over 0.6 s. After 3 more seconds the boxes reset, the achievement message is sent
			// and control returns.
			int winCoins = this._result.TotalPayout;
			
			this._effectParticleGO = GameObject.Instantiate(this._effectPrefeb) as GameObject;
			// The effect is parented under _effectCamera at its origin and scaled to 92.
			this._effectParticleGO.transform.parent = this._effectCamera.transform;
			this._effectParticleGO.transform.localPosition = new Vector3(0, 0, 0);
			this._effectParticleGO.transform.localScale = new Vector3(92, 92, 1);
			
			if(this._effectParticleGO != null)
			{
				this._effectParticleGO.SetActive(true);
				
				this._MinigameWinLabel = this._effectParticleGO.GetComponentInChildren<UILabel>();
				if(this._MinigameWinLabel != null)
				{
					this._MinigameWinLabel.text = string.Empty;
					yield return new WaitForSeconds(2.0f);
					
					this.tweenWinBase = 0;
					this._MinigameWinLabel.text = this.tweenWinBase.ToString("#,##0");
					this.TweenWin(winCoins, Holoville.HOTween.EaseType.EaseOutQuad);

					yield return new WaitForSeconds(4.5f);
					
					this._mainWinLabel.text = winCoins.ToString("#,##0");
					
					this.ItemTweenAlpha(this._MinigameWinLabel.gameObject, 1.0f, 0.0f, 0.6f);
					
					yield return new WaitForSeconds(3.0f);
                    this.ResetVegas();
					Messenger.Broadcast<int, long>("ach_callback", 19, 1);
					this.ExitMiniGame();
				}
			}
			else
			{
				Messenger.Broadcast<int, long>("ach_callback", 19, 1);
				this.ExitMiniGame();
			}
		}
		
		
		//hotween动画
		public void TweenWin(int val, Holoville.HOTween.EaseType easeType)
		{
			// HOTween drives the public field tweenWinBase by name over 3 seconds and writes each
			// step to the effect's label with thousands separators.
			Holoville.HOTween.TweenParms p = new Holoville.HOTween.TweenParms().Prop("tweenWinBase", val)
				.Ease(easeType)
				.OnUpdate(()=>_MinigameWinLabel.text = tweenWinBase.ToString("#,##0"));
			Holoville.HOTween.HOTween.To(this, 3.0f, p);
		}  

		private void ItemTweenAlpha(GameObject go, float from, float to, float during)
		{
			TweenAlpha t = go.AddComponent<TweenAlpha>();
			t.from = from;
			t.to = to;
			t.duration = during;
			t.PlayForward();
		}

		/// <summary>
		/// Puts box index back at its recorded position and scale, hides it and sets the reel tile
		/// to type 11; the last index also ends the mini game.
		/// </summary>
		private void OnTweenToSpinButton(int index)
		{
			this._bonusItem.SetTileType(11);
			this._listBoxs[index].transform.localPosition = this._listOriginPosition[index];
			this._listBoxs[index].transform.localScale = this._listOriginScale[index];
			this._listBoxs[index].SetActive(false);
			if(index == _listBoxs.Count - 1)
				this.ExitMiniGame();
		}
	}
}
