/*
 * Shrinks the screen root and the listed transforms when the UI aspect ratio falls below
 * acceptableUIAspectMin. The scale factor is their ratio, capped at 1, and each listed transform
 * is scaled from its stored initScale.
 */
using UnityEngine;
using System;


public class GameMainAdaptor : MonoBehaviour {

		public float acceptableUIAspectMin;

		[Serializable]
		public class RelatedTransformSetting
		{
			public Transform	trans;
			public Vector3		initScale;

		}

		public RelatedTransformSetting[] relatedTransformSettings;

		void Start ()
		{
			Rearrenge ();
		}

		// Update is called once per frame
		void Update () {
		}

		public void Rearrenge () {

			float aspect = HUD.getActiveUIAspect ();
			// Example: aspect 1.5 with a minimum of 1.6 gives 0.9375.
			float scalePara = aspect / acceptableUIAspectMin;
			if(scalePara > 1.0f){
				scalePara = 1.0f;
			}
			transform.localScale = Vector3.one *  scalePara;

			foreach(RelatedTransformSetting rt in relatedTransformSettings){
				rt.trans.localScale = rt.initScale * scalePara;
			}
		}
}
