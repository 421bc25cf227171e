/*
 * Plays a free-play bonus by flying an effect from each star box to the spin button. Awake
 * collects the boxes; on a result, a coroutine hides each star, shows its background and launches
 * an effect from that star every 0.15 s. Each effect reports back through iTween's completion
 * message with its index. When the last index arrives, free-play mode starts with BonusPayout, the
 * free-game effect is shown two seconds later, and the mini game exits.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DALROVAN.Data;

namespace DALROVAN.MiniGame
{
	public class WitchFreeMiniGame : MiniGame
	{
		[SerializeField]private GameObject _fxCamera;
		[SerializeField]private GameObject _mainCamera;
		[SerializeField]private GameObject _freeSpinObject;
		[SerializeField]private GameObject _bottom;
		[SerializeField]private GameObject _spinButton;
		[SerializeField]private UILabel _itemsLabel ;
		[SerializeField]private GameObject _fxObject;
		[SerializeField]private float _fxScale = 50.0f;

		private List<GameObject> _listStars = new List<GameObject>();
		private List<GameObject> _listItemBGs = new List<GameObject>();
		private List<Vector3> _listOriginPosition = new List<Vector3>();
		private List<Vector3> _listOriginScale = new List<Vector3>();
		
		protected override void Awake(){
			base.Awake();
			_resuldId = MiniGameResultId.Witch_FreePlay;

			//init stars
			int itemId = 1;
			while(true)
			{
				// Collects Box1, Box2, and so on, stopping at the first missing number; each star
				// needs a matching _bg object.
				Transform star = _gameRoot.transform.FindChild("Box" + itemId);
				Transform starBg = _gameRoot.transform.FindChild("Box" + itemId + "_bg");
				if (star != null)
				{
					_listStars.Add(star.gameObject);
					_listItemBGs.Add(starBg.gameObject);

					Vector3 vec3 = new Vector3(star.localPosition.x, star.localPosition.y, star.localPosition.z);
					_listOriginPosition.Add(vec3);
					Vector3 vec4 = new Vector3(star.localScale.x, star.localScale.y, star.localScale.z);
					_listOriginScale.Add(vec4);
				}
				else
				{
					break;
				}
				itemId ++;
			}
		}
		protected override bool OnMiniGameResult(IMiniGameResult result, System.Action next)
		{
			if (!base.OnMiniGameResult(result, next))
				return false;
			StartCoroutine(MoveStarToSpinButton());

			return true;
		}
		/// <summary>
		/// 星star飞翔到spin按钮
		/// </summary>
		/// <returns>The star to spin button.</returns>
		private IEnumerator MoveStarToSpinButton(){
			// Cleared first, so indices in _listFx line up with star indices for this run.
			_listFx.Clear();
			for(int i = 0;i<_listStars.Count;i++){
				// Every star is reset to its empty background as its effect leaves, so the counter
				// label and the boxes both return to zero.
				_listItemBGs[i].SetActive(true);
				_listStars[i].SetActive(false);
				GameObject star = _listStars[i];
				//创建fx

				GameObject fx = (GameObject)Instantiate(_fxObject);
				if(fx != null){
					fx.transform.parent = _fxCamera.transform;
					fx.transform.position = star.transform.position + _fxCamera.transform.position;
					_listFx.Add(fx);
					fx.SetActive(true);
				}
				// Staggers launches by 0.15 s; because every flight lasts 0.85 s, the effect for
				// index Count-1 arrives last.
				yield return new WaitForSeconds(0.15f);
				Vector3[] pathBack = new Vector3[3];
				pathBack[0] = fx.transform.position;
				pathBack[2] = _spinButton.transform.position + _fxCamera.transform.position;
				// The fx camera position is used as the middle path point, which bends the flight
				// through it.
				pathBack[1] = _fxCamera.transform.position;
				// oncomplete sends a message by name to this gameObject, so OnTweenToSpinButton
				// must keep that exact name and an int parameter.
				Hashtable hash  = iTween.Hash("position", fx.transform.position, "path",pathBack,"time", 0.85f,"oncomplete","OnTweenToSpinButton","oncompletetarget",gameObject,"oncompleteparams",i,"easetype",iTween.EaseType.easeInOutSine);
				iTween.MoveTo(fx, hash);
			}
		}
		private List<GameObject> _listFx = new List<GameObject>();

		/// <summary>
		/// Destroys the finished effect; the free-play switch happens only for the last star index.
		/// </summary>
		private void OnTweenToSpinButton(int index){
			Destroy(_listFx[index]);
			if(index == (_listStars.Count-1)){
				_itemsLabel.text = "0/" + _listStars.Count;
				//显示freePlay分数面板
				
				System.Action handler = () =>{
					SlotBase.Inst.DisEnableBottomBts();
					_bottom.transform.FindChild("freePlayMiniResult").gameObject.SetActive(true);
					_freeSpinObject.SetActive(true);
					//显示新的 freeplayevent
					SlotBase.Inst.OnFreePlay((int)_result.BonusPayout);
					SlotBase.Inst.SetFreePlay(0);
					//关闭 free play特效
					Messenger.Broadcast<int,int, bool>("GAME_MSG_MORE_BONUS_EFFECT", 0,0, false);
					//播放FreePlay 卷轴
					StartCoroutine(Utilities.DelayAction(2f,()=>{
						_fxCamera.transform.FindChild("FxFreeGame").gameObject.SetActive(true);
						ExitMiniGame();
					}));
				};
				// The lambda is invoked immediately after it is created.
				handler();
			}
		}
	}
}
