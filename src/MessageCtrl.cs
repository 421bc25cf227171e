/*
 * Manages a single message-box panel. The first read of Instance loads the prefabs, places the box
 * under the scene's UIRoot and records the grid that item rows are parented to. Show fills that
 * grid with a row for every server message and every local message, or a welcome row when both
 * lists are empty, and queues the close callback. Close runs the queued callbacks, clears the
 * instance and destroys the panel, so the next Instance read builds a fresh one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageCtrl : MonoBehaviour {
    private const float acceptableUIAspectMin = 1.778f;
    private static GameObject _messageBoxPrefab;
    private static GameObject _messageItemPrefab;
    private static GameObject _welcomeItemPrefeb;
	private List<MessageItemLogic> _listMessageItmes;
	/// <summary>
	/// Set by Instance to the grid under the panel; AddItem and AddWelcomeItem parent rows here, so
	/// Instance must run first.
	/// </summary>
	public static Transform _itemsRootTrans;
	static MessageCtrl _instance;


    public static MessageCtrl Instance
    {
        get
        {
            // Prefabs are cached in static fields, so only the first build loads them; rebuilds
            // after Close reuse them.
            if (null == _instance)
            {
                if (null == _messageBoxPrefab)
                {
                    _messageBoxPrefab = Resources.Load<GameObject>("Prefabs/MessageBoxPrefab_new");
                }
                if (null == _messageItemPrefab)
                {
                    _messageItemPrefab = Resources.Load<GameObject>("Prefabs/MessageItemPrefab");
                }
                if (null == _welcomeItemPrefeb)
                {
                    _welcomeItemPrefeb = Resources.Load<GameObject>("Prefabs/welcomeMsg");
                }

               

                UIRoot root = GameObject.FindObjectOfType<UIRoot>();
                if (root != null)
                {
                    GameObject newObect = NGUITools.AddChild(root.gameObject, _messageBoxPrefab);
                    // Uses the prefab's own MessageCtrl if it has one, otherwise attaches a new
                    // one.
                    _instance = newObect.GetComponent<MessageCtrl>();
                    if (null == _instance)
                    {
                        _instance = newObect.AddComponent<MessageCtrl>();
                    }
                    _itemsRootTrans = newObect.transform.FindChild("MessageBox/MessageItemsRoot/UIGrid");
                }
                


                if (null == _instance._listMessageItmes)
                {
					_instance._listMessageItmes = new List<MessageItemLogic>();
                }

             }
            return _instance;
        }
    }

    void Start() {
        float real_aspect_ratio = HUD.getActiveUIAspect();
        // Example: an aspect of 1.5 gives 1.5 / 1.778 ≈ 0.84; anything at or above the constant
        // clamps to 1. Outside the Lobby scene the result is tripled.
        float scale = real_aspect_ratio / acceptableUIAspectMin;
        if (scale > 1.0f)
            scale = 1.0f;
        transform.localScale = Vector3.one * scale;
        if ("Lobby" != Application.loadedLevelName)
            transform.localScale = Vector3.one * 3 * scale;
    }
        
    void AddWelcomeItem()
    {
        GameObject newRoom = (GameObject)Instantiate(_welcomeItemPrefeb);
        if (null != newRoom)
        {
            newRoom.transform.parent = _itemsRootTrans;
            newRoom.transform.localScale = new Vector3(1f, 1f, 1f);
            newRoom.transform.localPosition = Vector3.zero;

            newRoom.SetActive(true);

        }
        
    }

    public MessageItemLogic AddItem(MessageDataI messageData)
    {
        MessageItemLogic itemLogic = null;
        GameObject newRoom = (GameObject)Instantiate(_messageItemPrefab);
        if (null != newRoom)
        {
            newRoom.transform.parent = _itemsRootTrans;
            newRoom.transform.localScale = new Vector3(1f, 1f, 1f);

            itemLogic = newRoom.GetComponent<MessageItemLogic>();
            if (null != itemLogic)
            {
                itemLogic.setData(messageData);
                // Tracks the row on the singleton's list, which Instance created; a row without
                // the component is still shown but not tracked, and null is returned.
                _instance._listMessageItmes.Add (itemLogic);
            }
            newRoom.SetActive(true);
        }
		return itemLogic;
    }
	public bool IsShowing()  {
		return this.gameObject.activeSelf;
	}
    public void Show(Action onClose)
    {
        this.gameObject.SetActive(true);
        int msgCount = 0;
        if(null != MessageManager._msgFromServer)
        {
            msgCount += MessageManager._msgFromServer.Count;
            if (MessageManager._msgFromServer.Count > 0)
            {
                foreach (var messageData in MessageManager._msgFromServer)
                {
                    _instance.AddItem(messageData);
                }

            }
        	
        }
        if (null != MessageManager._listMessageDataI)
        {
            msgCount += MessageManager._listMessageDataI.Count;
            if (MessageManager._listMessageDataI.Count > 0)
            {
                foreach (var messageData in MessageManager._listMessageDataI)
                {
                    _instance.AddItem(messageData);
                }

            }

        }
        // Example: zero server and zero local messages give msgCount 0, so only the welcome row
        // appears.
        if (0 == msgCount)
        {
            AddWelcomeItem();

        }
        // Callbacks accumulate across Show calls until Close runs them all once and drops the
        // list.
        if (null == _onClose)
            _onClose = new List<Action>();
        _onClose.Add(onClose);
    }

    private List<Action> _onClose;

    public void Close()
    {
        if( null != _onClose)
        {
            foreach( Action callback in _onClose)
            {
                callback();
            }
            _onClose = null;
        }
		
        this.gameObject.SetActive(false);
        // Clearing the static reference before destroying makes the next Instance read rebuild the
        // panel instead of returning the destroyed one.
        _instance = null;
        GameObject.Destroy (this.gameObject);

    }
}
