/*
 * Profile editor panel for avatar, gender and name. Awake fills the name, using the stored name
 * first, then Utilities.getUsername, then a guest name. Close saves the name and picture to
 * DataStoreAgent, refreshes the lobby head and name, and sends the profile to WebServiceClient;
 * the panel is destroyed when that call reports back, whatever the result.
 */
using UnityEngine;

public class SetUserProfileUI : MonoBehaviour {

	public UILabel _labelName;
	public UILabel _labelAge;
	

	[SerializeField]
	private GameObject	_maleCheckbox;
	[SerializeField]
	private GameObject 	_femaleCheckbox;
    private int _picID;
    
	private string _gender;


    private string[] genderStr = new string[] { "MALE", "FEMALE" };
		
	public GameObject[] _picGOs;
	private GameObject	_lastPicGO;
	private GameObject _lastCheckBoxGO;
	private UI2DSprite	_lastSprite;
	
	private bool _isMaleChecked;
	private bool _isfemaleChecked;

	
	void Awake()
	{
		
		for(int i=0; i<_picGOs.Length; i++)
			UIEventListener.Get(_picGOs[i]).onClick = buttonClick;

		UIEventListener.Get(_maleCheckbox).onClick = CheckBoxClick;
		UIEventListener.Get(_femaleCheckbox).onClick = CheckBoxClick;

		_isMaleChecked = false;
		_isfemaleChecked = false;
		
		string nameStr = DataStoreAgent.Instance().name;
		
		if( string.IsNullOrEmpty(nameStr) ) {
			string randomID = null;
			randomID = Utilities.getUsername();
			if( !string.IsNullOrEmpty(randomID) )
				nameStr = randomID;
			else
				nameStr = Utilities.getGuestName();
		}

		_labelName.text = nameStr;
	}


	void CheckBoxClick( GameObject go )
	{
		// Checkmark of the box that was clicked; the two boxes exclude each other, but both may be
		// unchecked.
		Transform child = go.transform.FindChild("Background/Checkmark");
		
		if( go == _maleCheckbox ){
			_isMaleChecked = !_isMaleChecked;
			
			child.gameObject.SetActive(_isMaleChecked);
			
			if( _isfemaleChecked && _isMaleChecked )
			{
				_isfemaleChecked = false;
				_femaleCheckbox.transform.FindChild("Background/Checkmark").gameObject.SetActive(false);
			}
            
		}
		
		if( go == _femaleCheckbox ){
			_isfemaleChecked = !_isfemaleChecked;
			
			child.gameObject.SetActive(_isfemaleChecked);
			
			if( _isMaleChecked && _isfemaleChecked )
			{
				_isMaleChecked = false;
				_maleCheckbox.transform.FindChild("Background/Checkmark").gameObject.SetActive(false);
			}

		}

        // With neither box checked, _gender stays null, and Close turns that into "none".
        _gender = null;
        if (_isMaleChecked)
        {
            _gender = genderStr[0];
            Animation anim = child.gameObject.GetComponent<Animation>();
            anim.Play();                  
        }
        if (_isfemaleChecked)
        {
            _gender = genderStr[1];

            Animation anim = child.gameObject.GetComponent<Animation>();
            anim.Play();
        }
    }

	
	void buttonClick(GameObject button)
	{
		if( button == _lastPicGO )
			return;
		if( _lastPicGO != null)
			_lastPicGO.SetActive(false);
		
		if( _lastSprite != null )
			_lastSprite.alpha = 1.0f;
		UI2DSprite sprite = button.GetComponent<UI2DSprite>();
		// The chosen picture is dimmed to 0.6 and shows its "sel" child; the previous choice is
		// restored to full alpha and its marker hidden.
		sprite.alpha = 0.6f;
		_lastSprite = sprite;
		
        Transform selGO = button.transform.FindChild("sel");
        selGO.gameObject.SetActive(true);
		_lastPicGO = selGO.gameObject;

		// Each avatar button's GameObject name must be its numeric picture id.
		_picID = int.Parse(button.name);
	}
	
	static SetUserProfileUI _instance;
	public static SetUserProfileUI Inst
    {
		get{
			if( null == _instance )
			{
				// Built from the "setUserProfileUI" prefab under the UI root; Close clears the
				// cached instance, so the next access creates a new panel.
				GameObject panelGO = PrefebFactory.CreateInRoot("setUserProfileUI");
				_instance = panelGO.GetComponent<SetUserProfileUI>();
                
			}
			return _instance;
		}
	}

	public bool IsShowing()
	{
		return gameObject.activeInHierarchy;
	}
	public void Show()
	{
		if( gameObject.activeInHierarchy )
			return;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		_instance = null;
		gameObject.SetActive(false);

		if (!string.IsNullOrEmpty(_labelName.text))
			DataStoreAgent.Instance().name = _labelName.text;
		
        // An empty age is sent as "0".
        if (string.IsNullOrEmpty(_labelAge.text)) {
            int age = 0;
            _labelAge.text = age.ToString();
        }
        if (string.IsNullOrEmpty(_gender)) _gender = "none";

	    // If no picture was clicked, this is 0, the int default.
	    DataStoreAgent.Instance().userPicID = _picID;
	    if (!string.IsNullOrEmpty(_labelName.text))
	        DataStoreAgent.Instance().name = _labelName.text;
		LobbySceneCtrl.Instance().UpdateMyHead();
		LobbyManager.Instance().UpdateMyName();
		
		// update userdata
		UserData ud = DataStoreAgent.Instance().GetLocalUserData();
		ud.nick = DataStoreAgent.Instance().name;
		DataStoreAgent.Instance().UpdateUserData(ud);
		
        WebServiceClient.Instance().SetUserProfile(_picID, DataStoreAgent.Instance().name, _labelAge.text, _gender, (bReslt) =>
        {
            if (bReslt)
            {
            }
            // Destroyed inside the callback, so the hidden panel lives until the web request
            // answers.
            Destroy(gameObject);
        });

	}
	

}
