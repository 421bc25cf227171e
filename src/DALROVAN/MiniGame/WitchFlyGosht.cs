/*
 * Flies an effect from each matching reel symbol into a row of progress boxes. Start restores how
 * many boxes were filled earlier, from server persist data or local storage, and shows the rest as
 * backgrounds. On a result, one effect is spawned per reel that holds a matching tile; each effect
 * is scaled up, then moved along an arc to its box. The last effect's callback updates the counter
 * and exits. _itemGOs is shared by the spawn, scale and flight steps, so it is cleared only after
 * the last flight.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
	public class WitchFlyGosht : MiniGame
	{
		//奖励次数信息 
		[SerializeField] private UILabel _progressLabel;
		[SerializeField] private GameObject _fxObject;

		private Transform _fxCameraTran;         //特效相机
		private Transform _renderCameraTran;
		private Transform _mainCameraTran;
		private Transform _projectRectTran;
		/// <summary>
		/// The number of boxes already filled, restored in Start and clamped to the range 0 through
		/// box count.
		/// </summary>
		private int _nStart;                    //历史记录

		private List<GameObject> _listItems = new List<GameObject>();
		private List<GameObject> _listItemBGs = new List<GameObject>();
		private List<Vector3> _listOriginPosition = new List<Vector3>();
		private List<Vector3> _listOriginScale = new List<Vector3>();



		[SerializeField]
		private float _fxScale = 50.0f;
		protected override void Awake()
		{
			base.Awake();
			_resuldId = MiniGameResultId.WitchFlyGosht;

			GameManager gameManager = GameManager.Instance;
			UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
			_fxCameraTran = uiRoot.transform.FindChild("effectCamera");
			_renderCameraTran = uiRoot.transform.FindChild("renderCamera");
			_mainCameraTran = uiRoot.transform.FindChild("mainCamera");

			_projectRectTran = _mainCameraTran.FindChild("GameMain/projectRect");
		}
		private void Start()
		{
			if(SlotProtoHandler._getDataAck != null){
				// Server persist data takes priority when an ack is present; otherwise the locally
				// stored value is used.
				_nStart = JsonHelper.ParseIntFromStringData(SlotProtoHandler._getDataAck.persistData, "s9_Count");
			}else{
				_nStart = (int)DataManager.Instance.GetGameDataLong(DataKeys.KeyC_S9);
			}

			if(_nStart < 0){
				_nStart = 0;
			}
			
			_listOriginPosition.Clear();
			_listOriginScale.Clear();
			//使界面停留在上一局结果状态
			int itemId = 1;
			while(true)
			{
				// Each BoxN is expected to have a matching BoxN_bg, and the scan stops at the
				// first missing BoxN.
				Transform item = _gameRoot.transform.FindChild("Box" + itemId);
				Transform bgItem = _gameRoot.transform.FindChild("Box" + itemId +"_bg");
				if (item != null){
					//首先构造列表
					_listItems.Add(item.gameObject);
					_listItemBGs.Add(bgItem.gameObject);
					Vector3 vec3 = new Vector3(item.localPosition.x, item.localPosition.y, item.localPosition.z);
					_listOriginPosition.Add(vec3);
					Vector3 vec4 = new Vector3(item.localScale.x, item.localScale.y, item.localScale.z);
					_listOriginScale.Add(vec4);
				}
				else
				{
					break;
				}

				//然后根据获取的历史数据确认物体的位置
				if (itemId <= _nStart) {
					item.gameObject.SetActive(true);
					bgItem.gameObject.SetActive(false);
				} else {
					bgItem.gameObject.SetActive(true);
					item.gameObject.SetActive(false);
				}
				itemId++;
			}

			//防止数据出错导致游戏崩溃
			if(_nStart > _listItems.Count){
				_nStart = _listItems.Count;
			}
			_progressLabel.text = _nStart + "/" + _listItems.Count;

		}
		protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
		{
			if (!base.OnMiniGameResult(result, next))
				return false;
			//获取滚轮
			short[] iconNums = new short[]{3,4,5,4,3};
			
			// The five reels are checked over 3, 4, 5, 4 and 3 rows, each starting at item index
			// 2.
			for(int i=0;i<5;i++){
				for(int j=0;j<iconNums[i];j++){
					ReelItem  reelItem = SlotBase.Inst._reelArray[i].items[2+j];
					int tileType = reelItem.GetTileType();
					if(tileType+1 == 10){
						//是A类图标
						Vector3 relativeCamera = _fxCameraTran.position - _renderCameraTran.position + reelItem.transform.position + _projectRectTran.position;
						//开始飞翔
						GameObject flyGo = (GameObject)Instantiate(_fxObject);
						// The spawn point is the sum of the effect camera offset from the render
						// camera, the symbol position and the projectRect position.
						if(flyGo != null){
							flyGo.transform.parent = _fxCameraTran;
							flyGo.transform.position = relativeCamera;
							_itemGOs.Add(flyGo);
						}
						// Stops at the first match on a reel, so each reel adds at most one
						// effect.
						break;
					}
				}
			}
			
			// With no matching symbol, the game exits right away and reports false.
			if(_itemGOs.Count == 0){
				ExitMiniGame();
				return false;
			}
			InitMiniGameAnim();
			return true;
		}

		private List<GameObject> _itemGOs = new List<GameObject>();
		
		/// <summary>
		/// 创建飞行物体的Fx
		/// </summary>
		private void InitMiniGameAnim(){
			int itemsCount = _itemGOs.Count;
			for(int i=0;i<itemsCount;i++){
				// Every effect gets the same 0.8 s linear scale, and its list index is passed on
				// to the completion callback.
				var scaleParms = new TweenParms().Prop("localScale", new Vector3(_fxScale, _fxScale, 1), false)
					.Ease(EaseType.Linear)
					.OnComplete(EnterMiniGameAnimOnComplete,i);//paraams 参数是动画结束时的回调，当动画循环时，不会回调，只会在整个动画结束后回调
				Holoville.HOTween.HOTween.To(_itemGOs[i].transform, 0.8f, scaleParms);
			}
		
		}
		//回调参数
		void EnterMiniGameAnimOnComplete(TweenEvent e)
		{
			//如果所有的gameObject 都已经放到指定位置
			int _lastItemIndex = _itemGOs.Count - 1;
			// The index comes back through e.parms; only the last effect's flight carries the
			// callback that clears the list and exits.
			if((int)((object[])e.parms)[0] == _lastItemIndex){
				//飞过去设置对应的物体状态
				StartCoroutine(BonusHotweenAnim(_itemGOs[_lastItemIndex],()=>{
					_itemGOs.Clear();
					_progressLabel.text = _result.TotalPayout + "/" + _listItems.Count;
					ExitMiniGame();
				}));
			}else{
				StartCoroutine(BonusHotweenAnim(_itemGOs[(int)((object[])e.parms)[0]],null));
			}
		}

		private IEnumerator BonusHotweenAnim(GameObject go, System.Action cb){
			// TotalPayout is treated as the new filled count and is capped at the box count.
			if(_result.TotalPayout > _listItems.Count){
				_result.TotalPayout = _listItems.Count;
			}
			float randTime = UnityEngine.Random.Range(0.6f,0.8f);
			// For example, with TotalPayout 5 and three effects, indices 0, 1 and 2 go to boxes 2,
			// 3 and 4, which fills the last three up to five. The index is read before the first
			// yield, while _itemGOs still holds every effect.
			int destIndex = Mathf.Max(0, _result.TotalPayout - _itemGOs.Count + _itemGOs.IndexOf(go));
			var dest = _listItems[destIndex].transform;
			Vector3 moveTo = dest.transform.position + _fxCameraTran.position;
			go.SetActive(true);
			Vector3[] path = new Vector3[3];
			path[0] = go.transform.position;
			path[2] = moveTo;
			float dist = Vector3.Distance(path[0], path[2]);
			// The midpoint is lifted by 5% of the distance, which makes the path arc slightly.
			path[1] = Vector3.Lerp(path[0], path[2], 0.5f) + Vector3.up * dist * 0.05f;
			Hashtable hash = iTween.Hash("position", go.transform.position, "path",path,"time", randTime,"easetype",iTween.EaseType.easeInOutSine);
			iTween.MoveTo(go, hash);
			// The 1.5 s wait is longer than the 0.6 to 0.8 s flight, so the box is shown after the
			// effect arrives.
			yield return new WaitForSeconds(1.5f);
			dest.gameObject.SetActive(true);
			Destroy(go);
			if(cb != null){
				cb();
			}
		}
	}
}
