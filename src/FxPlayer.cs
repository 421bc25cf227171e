/*
 * OnPlay starts a coroutine that waits fxStartDelayTime, then clones FxPerfabs under
 * targetFxParent. The clone is placed at fxTransform's position, or at fxPosition when fxTransform
 * is unset, plus the parent's position. It is then scaled to fxLocalScale. With onEnablePlay set,
 * the source prefab first gets an FxEnablePlay with both flags on, so each clone restarts its
 * particles and curve animation when it becomes active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FxPlayer : MonoBehaviour 
{
		[SerializeField] private GameObject							FxPerfabs;
		[SerializeField] private Vector3								positionOffset;
		[SerializeField] private Vector3								fxLocalScale;
		[SerializeField] private Vector3								fxPosition;
		[SerializeField] private Transform							targetFxParent;
		[SerializeField] private Transform							fxTransform;
		[SerializeField] private bool										onEnablePlay;
		[SerializeField] private bool										autoDestruct;
		[SerializeField] private float										fxStartDelayTime		=			0.0f;
		[SerializeField] private float										fxEndDelayTime			=			0.0f;
		
		
		void Start () {}
	
		void Update () {}

		public void OnPlay ()	{
				StartCoroutine(PlayFx());
		}

		IEnumerator PlayFx(){
				yield return			new WaitForSeconds(fxStartDelayTime);
				
				if(onEnablePlay){
						if(FxPerfabs.GetComponent<FxEnablePlay>()==null){
								FxPerfabs.AddComponent<FxEnablePlay>();
								FxPerfabs.GetComponent<FxEnablePlay>().particleFx=true;
								FxPerfabs.GetComponent<FxEnablePlay>().noParticleFx=true;
						}
						FxPerfabs.SetActive(true);
				}

				GameObject	GO			=			Instantiate(FxPerfabs) as GameObject;		
				// The clone stays inactive while it is placed and parented, so its OnEnable
				// effects start only at the final position and scale.
				GO.SetActive(false);

				if(fxTransform!=null)
						GO.transform.position					=					fxTransform.position+targetFxParent.position;
				else
						GO.transform.position					=					fxPosition+targetFxParent.position;

				GO.transform.parent						=					targetFxParent;
				GO.transform.localScale				=					fxLocalScale;
				GO.SetActive(true);

				yield return			new WaitForSeconds(fxEndDelayTime);
		}
}
