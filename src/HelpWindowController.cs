/*
 * Shows or hides the help window and its mini-game background in response to help open and close
 * messages, and shrinks the whole window when the UI aspect is below the allowed minimum.
 */
using UnityEngine;

public class HelpWindowController : MonoBehaviour 
{
   [SerializeField]
   private Transform _miniGameBG;
   [SerializeField] private Transform _helpWindowRoot;

   public float acceptableUIAspectMin;


   void Awake()
   {
      Messenger.AddListener( GameMessageType.GAME_MSG_ON_HELP ,OnHelp );
		Messenger.AddListener( GameMessageType.GAME_MSG_CLOSE_HELP , OnCloseHelp );
   }

   void OnHelp()
   {
      if (_miniGameBG != null) _miniGameBG.gameObject.SetActive(true);
        if( _helpWindowRoot != null)  _helpWindowRoot.gameObject.SetActive(true);
   }

   void OnCloseHelp()
   {
      if( _helpWindowRoot != null)  _helpWindowRoot.gameObject.SetActive(false);
      if (_miniGameBG != null) _miniGameBG.gameObject.SetActive(false);
   }

   void Start()
   {
		float uiAspect = HUD.getActiveUIAspect ();
		// A uiAspect of 1.5 with a minimum of 2.0 scales to 0.75; wider screens clamp to 1, so the
		// window never grows.
		float ratio = uiAspect / acceptableUIAspectMin ;
		if( ratio > 1.0f )  ratio = 1.0f;
		transform.localScale = Vector3.one * ratio;	   
   }
}
