using System.Text;
using UnityEngine;

public class ChatWindowUI : MonoBehaviour
{
	private const int INPUT_LIMIT = 15;
	
	[SerializeField]
	GameObject _chatAreaGO;
	
	[SerializeField]
	UIButton _chatSwitchBtnGO;
	
	[SerializeField]
	ChatInput _chatInput;
	
	[SerializeField]
	UIInput _uiInput;
	
	[SerializeField]
	UITextList _roomTextList;
	
	private StringBuilder _roomChatText = new StringBuilder();
	
	public void OnSubmit()
	{
		string text = NGUIText.StripSymbols(this._uiInput.value);
		
		if (!string.IsNullOrEmpty(text))
		{
			this._roomChatText.Remove(0, this._roomChatText.Length);
			this._roomChatText.Append(DataStoreAgent.Instance().name + MultiLanguage._langDict["said"] + text);
			if (!this._chatAreaGO.activeSelf)
			{
				EventDelegate.Execute(this._chatSwitchBtnGO.onClick);
			}
			this._roomTextList.Add(this._roomChatText.ToString());
			this._uiInput.value = "";
			if (onSendRoomMessage != null)
			{
				onSendRoomMessage(text);
			}
		}
	}
	
	public void OnChange()
	{
		string text = NGUIText.StripSymbols(this._uiInput.value);
		if (text.Length >= INPUT_LIMIT)
		{
			EventDelegate.Execute(this._uiInput.onSubmit);
		}
	}
	
	public void AddTextToChatList(string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			this._roomChatText.Remove(0, this._roomChatText.Length);
			this._roomChatText.Append(DataStoreAgent.Instance().name + MultiLanguage._langDict["said"] + text);
			if (!this._chatAreaGO.activeSelf)
			{
				EventDelegate.Execute(this._chatSwitchBtnGO.onClick);
			}
			this._roomTextList.Add(this._roomChatText.ToString());
			if (onSendRoomMessage != null)
			{
				onSendRoomMessage(text);
			}
		}
	}
	
	public void OnSwitchTabControl()
	{
	}
	
	public delegate void DelegateSendRoomMessage(string msg);
	public DelegateSendRoomMessage onSendRoomMessage;

	void Start ()
	{
		MultiLanguage.InitLang(LangType.EN);
	}
	
}
