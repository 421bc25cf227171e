/*
 * Turns two message sources into lists of MessageDataI for an inbox. Social-network request JSON
 * goes through DeserializeFBMessage and then processMessageList into the static display list,
 * while server messages go through ProcessDALROVANMessage into the static _msgFromServer list.
 * Reward payloads are stored as small JSON strings in the data field, with "c" for coins and "f"
 * for the other reward type. Claimed message ids are kept as one comma-separated user setting,
 * which IsInClaimedIds and DeleteClaimedIds read to skip messages already claimed. Both lists are
 * static, so every caller sees and changes the same collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Facebook.Unity;

public class MessageManager: MonoBehaviour
{
	/// <summary>
	/// Cached message data counts as stale 600 seconds after its fetch time; see getMessageData.
	/// </summary>
	private const float _messageDataLifetimeS = 600.0f;
	private const int RETRY_CNT = 3;

	private static MessageManager _instance = null;

	/// <summary>
	/// Resolves the shared instance by name through GameSingleton on the first call and returns the
	/// cached static field afterwards.
	/// </summary>
	public static MessageManager Instance()
	{
		if (null != _instance)
			return _instance;

		_instance = (MessageManager)GameSingleton.GetInstance("MessageManager");

		return _instance;
	}	
	
	/// <summary>
	/// Keeps the callback in _actionMessageCount and schedules fetch through Utilities.DelayAction
	/// with zero delay, as a coroutine on this behaviour, so it needs an active GameObject; a later
	/// call replaces the earlier callback.
	/// </summary>
	public void MessageCount(Action<int> action)
	{
		_actionMessageCount = action;
		base.StartCoroutine(Utilities.DelayAction(0.0f, fetch));
	}

	public void CancelGetMessageData()
	{
		_getMessageDataCancelled = true;
	}
	
	// Lists the player's Facebook app requests into the display list and reports their count.
	private void fetch()
	{
		if (!FB.IsLoggedIn || _fetchingMessageData)
			return;
		_fetchingMessageData = true;
		FB.API("/me/apprequests", HttpMethod.GET, (IGraphResult result) =>
		{
			_fetchingMessageData = false;
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("fetch app requests err " + result.Error);
				return;
			}
			processMessageList(DeserializeFBMessage(result.RawResult));
			if (_actionMessageCount != null)
				_actionMessageCount(_listMessageDataI.Count);
		});
	}
	/// <summary>
	/// Returns the list under the top-level "data" key of the response, or a new empty list when
	/// that key is absent.
	/// </summary>
	public static List<object> DeserializeFBMessage(string responseText)
	{
			Dictionary<string, object> dict = Json.Deserialize(responseText) as Dictionary<string, object>;
			object objData;
			List<object> listDataObj = new List<object>();
			if (dict != null && dict.TryGetValue("data", out objData))
					listDataObj = (List<object>)objData;
		  return listDataObj;
	}
		
	/// <summary>
	/// Clears and refills the shared static display list, so a list returned by an earlier call is
	/// the same object and changes too. Each entry must have application.id, from.id, from.name,
	/// created_time, id and message, or the lookups throw.
	/// </summary>
	private List<MessageDataI> processMessageList(List<object> listObj)
	{
		if (_listMessageDataI == null)
		    _listMessageDataI = new List<MessageDataI>();
		_listMessageDataI.Clear();
		if (listObj.Count > 0 && _listMessageDataI != null)
		{
			foreach (object obj in listObj)
			{
                Dictionary<string, object> entry = obj as Dictionary<string, object>;
				MessageDataI mdi = new MessageDataI();
				if(mdi != null)
				{
						Dictionary<string, object> fromDatas = entry["from"] as Dictionary<string, object>;
						mdi.fb_app_id = ((Dictionary<string, object>)entry["application"])["id"].ToString();
					  mdi.from_id = fromDatas["id"].ToString();
					  mdi.from_name = fromDatas["name"].ToString();
					  mdi.created_time = entry["created_time"].ToString();
					  mdi.fb_id = entry["id"].ToString();
						mdi.message = entry["message"].ToString();
						if (entry.ContainsKey("data"))
						{
							string data = entry["data"].ToString();
							// An invite payload is the text "invite" followed by the code, so
							// Substring(6) drops the prefix: "inviteAB12" gives "AB12". The
							// message is added at once with null data, and it gains the 4000-coin
							// payload and saves the code as Invited_by only when the server check
							// in the callback succeeds. The last invite seen wins in
							// invitedByCode.
							if (data.StartsWith("invite"))
							{
								string inviteCode = data.Substring(6);
								invitedByCode = inviteCode;
								Debug.Log("Message, invitedByCode: " + invitedByCode);
								mdi.data = null;
								Dictionary<string, string> datas = new Dictionary<string, string>();
								datas.Add("code", invitedByCode);
								WebServiceClient.Instance().CheckInviteCode(datas, (res) =>
								{
									Debug.Log("Message, CheckInviteCode: " + res);                                    
									if (res)
									{
										mdi.message = "You accept the invitation by " + mdi.from_name + ", claim 4000 coins now.";
										mdi.data = "{\"c\":" + 4000 + "}";
										DataStoreAgent.Instance().SetUserExtraConfString("Invited_by", inviteCode);
									}
								});
							}
							else
							    mdi.data = entry["data"].ToString();
						}
					  Debug.Log("Message, from_id: " + mdi.from_id + " mdi.fb_id: " + mdi.fb_id);
						_listMessageDataI.Add(mdi);
				}
			}
		}

		return _listMessageDataI;
	}

	/// <summary>
	/// Converts server entries into _msgFromServer, appending to it unless isClearData is true. A
	/// rewards_type of 1 gives a coin payload and 2 an "f" payload, so type 1 with amount 500
	/// yields {"c":500}; any other type leaves data null.
	/// </summary>
	public void ProcessDALROVANMessage(List<object> listObj, bool isClearData)
	{
		if (_msgFromServer == null)
		    _msgFromServer = new List<MessageDataI>();
		if(isClearData)
			_msgFromServer.Clear();
		if (listObj.Count > 0 && _msgFromServer != null)
		{
			foreach (object obj in listObj)
			{
				Dictionary<string, object> entry = obj as Dictionary<string, object>;
				MessageDataI mdi = new MessageDataI();
				if(mdi != null)
				{
					mdi.msg_id = entry["id"].ToString();
					if(entry.ContainsKey("created_time"))
					{
						// The parsed time is converted to local time and stored as text; a missing
						// created_time falls back to the current time.
						DateTime t = DateTime.Parse(entry["created_time"].ToString());
						mdi.created_time = t.ToLocalTime().ToString();
					}
					else
						mdi.created_time = DateTime.Now.ToLocalTime().ToString();

					mdi.message = entry["message"].ToString();
					if(entry.ContainsKey("rewards_type"))
					{
						int type = int.Parse(entry["rewards_type"].ToString());
						string amount = entry["rewards_amount"].ToString();
						if(type == 1)
							mdi.data = "{\"c\":" + amount + "}";
						else if(type == 2)
							mdi.data = "{\"f\":" + amount + "}";
					}
					_msgFromServer.Add(mdi);
				}
			}
		}
	}
	/// <summary>
	/// Removes only the first server message with the given msg_id and then stops; an unknown id
	/// leaves the list unchanged.
	/// </summary>
	public void DeleteMessageById(string id)
	{
		for(int i = 0; i< _msgFromServer.Count; i++)
		{
			if(string.Equals(_msgFromServer[i].msg_id, id))
			{
				_msgFromServer.RemoveAt(i);
				break;
			}
		}
	}
	/// <summary>
	/// Rereads the stored comma-separated ids on every call and refreshes the cache; if nothing is
	/// stored, the previously cached array is still used.
	/// </summary>
	public bool IsInClaimedIds(string id)
	{
		string str = DataStoreAgent.Instance().GetUserExtraConfString("Claimed_IDs");
		if(str != null)
			_extraClaimedIds = str.Split(new char[]{','});
		if(_extraClaimedIds != null)
		{
			for(int j = 0; j< _extraClaimedIds.Length; j++)
			{
				if(string.Equals(id, _extraClaimedIds[j]))
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Drops every message whose msg_id appears among the claimed ids, reading the stored setting
	/// only when nothing is cached yet. Matches are collected first and removed after the scan,
	/// since removing inside the indexed loop would skip the element that follows each removal.
	/// </summary>
	public void DeleteClaimedIds(List<MessageDataI> msgList)
	{
		if(_extraClaimedIds == null)
		{
			string str = DataStoreAgent.Instance().GetUserExtraConfString("Claimed_IDs");
			if(str != null)
				_extraClaimedIds = str.Split(new char[]{','});
		}
		List<MessageDataI> listToRemove = new List<MessageDataI>();
		if(_extraClaimedIds != null && msgList != null)
		{
			for(int i = 0; i < msgList.Count; i++)
			{
				for(int j = 0; j< _extraClaimedIds.Length; j++)
				{
					if(string.Equals(msgList[i].msg_id, _extraClaimedIds[j]))
					{
						listToRemove.Add(msgList[i]);
						break;
					}
				}
			}
			for(int k = 0; k < listToRemove.Count; k++)
				msgList.Remove(listToRemove[k]);
		}
	}
	private MessageData getMessageData()
	{
		// Returns the cached data only while it is younger than its lifetime: data fetched at
		// Time.time 100 is returned until 700 and gives null after that.
		if (_messageData == null || _messageDataFetchTime + _messageDataLifetimeS < Time.time)
		   return null;
		return _messageData;
	}
		
		private void DeleteFBMessage(string id, Action<bool> callback=null)
		{
		
		}
		
	/// <summary>
	/// Runs fetch synchronously, then returns whatever invite code processMessageList last
	/// recorded, which may be null.
	/// </summary>
	public string GetInvititionCode()
	{
		fetch();
		return this.invitedByCode;
	}
	
	private Action<int> _actionMessageCount;
	private bool _getMessageDataCancelled = false;
	private MessageData _messageData = null;
	private float _messageDataFetchTime = 0;
	public string invitedByCode = null;
	public List<object> _listMessageData;
	public static List<MessageDataI> _listMessageDataI;//for display
	private bool _fetchingMessageData = false;
	private int _fetchMessageRetry = 0;	
	public static List<MessageDataI> _msgFromServer;//store all msgs from server
	public string[] _extraClaimedIds;//store all extra claimed msgs id	
}
