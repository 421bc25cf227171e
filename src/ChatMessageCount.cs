using UnityEngine;

public class ChatMessageCount : MonoBehaviour {
	
	private const int TIME_INTERVAL = 1;
	
	[SerializeField]
	private UILabel _countLabel;

	private int _msgCount = 0;
	private float _startTime = 0f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time > _startTime + TIME_INTERVAL)
		{
			_startTime = Time.time;
			_msgCount = ChatProtoHandler.GetChatMessageCount();
			if (_msgCount > 0)
			{
				_countLabel.transform.parent.gameObject.SetActive(true);
				_countLabel.text = _msgCount.ToString();

			}
			else
			{
				_countLabel.transform.parent.gameObject.SetActive(false);
			}
		}
	}

}
