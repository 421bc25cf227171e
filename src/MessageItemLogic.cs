/*
 * Drives one message row. Awake caches the body, time and button widgets, and setData fills them,
 * showing the claim button only for an unprocessed message carrying data. A click parses the data
 * as JSON, hides the row, grants the encoded rewards, records or removes the message locally by
 * msg_id, and removes the matching Graph request through DeleteFBMessage, whose callback reports
 * success so the row can reappear on failure.
 */
using UnityEngine;
using Facebook.Unity;
using MiniJSON;
using System.Collections.Generic;
using System;
public class MessageItemLogic : MonoBehaviour {

    public MessageDataI _messageData;
    public int _id;
    public int _type;
    UILabel _labelBody;
    UI2DSprite _2dSprite;
    UILabel _time;
    Transform _buttonTrans;
    UILabel _btnLabel;
    void Awake()
    {
        // Assumes children named txt, time, button and button/label exist; if one is missing, the
        // lookup returns null and the GetComponent call throws.
        _labelBody = transform.FindChild("txt").GetComponent<UILabel>();
        _time = transform.FindChild("time").GetComponent<UILabel>();
        _buttonTrans = transform.FindChild ("button");
        _btnLabel = transform.FindChild("button/label").GetComponent <UILabel>();
    }
    public void SetMsgCreateTime(string time)
    {
        _time.text = time; 
    }
    public void setData(MessageDataI messageData)
    {
        _messageData = messageData;
        _labelBody.text = messageData.message;
        _time.text = messageData.created_time;
        if (null != messageData.data && !messageData.processed) 
        {
            //setup button display.
            _buttonTrans.gameObject.SetActive (true);
        } 
        else 
        {
            // A row without a claim is marked processed and, when it carries a Graph request id,
            // that request is deleted without waiting for the result.
            messageData.processed = true;
			if (!string.IsNullOrEmpty(messageData.fb_id)) //system message not have fb_id
			{
				DeleteFBMessage (_messageData.fb_id);
			}
            _buttonTrans.gameObject.SetActive(false);
        }
    }
    void AddCoinsFromMsg(Dictionary<string,object> dataDic)
    {
        // Keys s, f and c are read as integers; missing or non-positive values change nothing.
        int? self_free_amount = Utilities.parseIntFromJsonDict(dataDic, "s");
        int? friend_free_amount = Utilities.parseIntFromJsonDict(dataDic, "f");
        int? paid_chip_amount = Utilities.parseIntFromJsonDict(dataDic, "c");
        if( self_free_amount != null && self_free_amount.Value > 0 )
        {
            int freeAmount = self_free_amount.Value;
            int? freeLimit = LocalStorageHelper.GetMiscIntConf("present_user_free_cnt");
            if (freeLimit != null)
                freeAmount += freeLimit.Value;
            LocalStorageHelper.UpdateMiscIntConf("present_user_free_cnt", freeAmount);
            
        }
        if( friend_free_amount != null && friend_free_amount.Value > 0 )
        {

        }
        if( paid_chip_amount != null && paid_chip_amount.Value > 0 )
        {
            // Paid chips go to the user's chip total, then the lobby display is refreshed and
            // animated.
            DataStoreAgent.Instance().modifyUserChip(paid_chip_amount.Value, true);
            LobbySceneCtrl.Instance().UpdateLobby();
            LobbyManager.Instance().TweenMyChip();
        }
    }

    void SetClaimedIdsToExtraData(string msgId)
    {
        string claimed_msgs = DataStoreAgent.Instance().GetUserExtraConfString("Claimed_IDs");
        if (null == claimed_msgs)
            claimed_msgs = msgId;
        else
            claimed_msgs = claimed_msgs + "," + msgId;
        DataStoreAgent.Instance().SetUserExtraConfString("Claimed_IDs", claimed_msgs);
    }
    public void ButtonClick()
    {
        // Only an empty string stops here; any other text goes on to parsing below.
        if (_messageData.data == string.Empty)
        {
            Debug.LogError("no data in message, why do it come here?");
            return; 
        }

        try
        {
           
            Dictionary<string, object> dataDic = Json.Deserialize(_messageData.data) as Dictionary<string, object>;
            if (dataDic != null)
            {
                // Hidden before any reward is granted, so the row cannot be clicked again while
                // the deletion request is pending.
                this.gameObject.SetActive(false);
                if (_messageData.msg_id != null)
                {

                    AddCoinsFromMsg(dataDic);
                    // giftdaily resets its daily counter; giftcode and any other id are appended
                    // to Claimed_IDs; each is then removed from MessageManager.
                    if (_messageData.msg_id.Equals("giftdaily"))
                    {
                        LocalStorageHelper.UpdateMiscIntConf("gift_code_daily_count", 0);
                        MessageManager.Instance().DeleteMessageById("giftdaily");
                    }
                    else if (_messageData.msg_id.Equals("giftcode"))
                    {
                        DataStoreAgent.Instance().SetUserExtraConfString("Gift_Message", "done");
                        SetClaimedIdsToExtraData(_messageData.msg_id);
                        MessageManager.Instance().DeleteMessageById("giftcode");
                    }
                    else
                    {
                        SetClaimedIdsToExtraData(_messageData.msg_id);
                        MessageManager.Instance().DeleteMessageById(_messageData.msg_id);
                    }
                }

                if (_messageData.fb_id != null)
                {
                    Debug.Log("DeleteFBMessage: " + _messageData.fb_id);
					// On failure the row is shown again; on success the message is marked
					// processed and AddCoinsFromMsg runs with the same data.
					DeleteFBMessage(_messageData.fb_id, (bool result) =>
                    {
                        if (!result)
                        {
                            this.gameObject.SetActive(true);
                        }
                        else
                        {
                            _messageData.processed = true;
                            AddCoinsFromMsg(dataDic);
                        }
                    });
                
                }
                

            }
            else
            {
                // Data that parses but is not a JSON object is treated as finished: the row is
                // hidden, marked processed and its request deleted.
                Debug.Log("data is invalid {} format! " + _messageData.fb_app_id);
                this.gameObject.SetActive(false);
                _messageData.processed = true;
				DeleteFBMessage(_messageData.fb_id, (bool result) => {if(result){Debug.Log(" delete data is ok!");}});

            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }
    private void DeleteFBMessage(string id, System.Action<bool> callback = null)
    {
        // With no access token, no request is sent and the callback gets false at once.
        if( Facebook.Unity.AccessToken.CurrentAccessToken == null || string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString))
        {
            if (callback != null)
                callback(false);
            return;
        }
        // Sends a Graph DELETE to /id; the callback gets true only when the result carries no
        // error text.
        FB.API("/" + id, HttpMethod.DELETE, (IGraphResult result) =>
        {
            if (!string.IsNullOrEmpty(result.Error))
                Debug.LogError("delete app request " + id + " err " + result.Error);
            if (callback != null)
                callback(string.IsNullOrEmpty(result.Error));
        });
    }
}
