/*
 * Plain field holders for player and server messages; in MessageDataI, processed is set once a row
 * has been claimed or needs no button.
 */
using UnityEngine;
public class MessageDataI {

    public string msg_id;
    public string fb_app_id;
    public string fb_id;

    public string from_id;

    public string from_name;

    public string message;

    public string data;

    public string created_time;

    public bool processed;

}

public class ServerMsgDataI
{
    public int type;

    public string created_time;
    
    public string message;



    public string data;


    public int rewards_type;
    public int rewards_num;


    public bool processed;



}
