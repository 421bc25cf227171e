/*
 * Exe destroys this object when destroy is set, and otherwise does nothing.
 */
using UnityEngine;

public class GeneralClose : MonoBehaviour {

		public bool destroy;

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
		}

		public void Exe(){

			if(destroy)
				Destroy(gameObject);
		}

}
