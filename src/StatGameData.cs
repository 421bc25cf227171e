/*
 * Keeps player statistics as integer counters in DataStoreAgent's per-user extra config, reached
 * through a lazily created singleton component. Weekly counters restart when the stored week
 * marker differs from the current week's Sunday date; other counters just accumulate or keep a
 * maximum.
 */
using UnityEngine;

public class StatGameData : MonoBehaviour
{
    //instance
    private static StatGameData _instance = null;
    public static StatGameData Instance
    {
        get
        {
            if( null != _instance ) return _instance;

            // First access needs a UIRoot in the scene: it adds a child object under it and
            // attaches this component. Without a UIRoot, uiRoot is null and the access throws.
            UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
            GameObject obj = NGUITools.AddChild(uiRoot.gameObject);
            _instance = obj.GetComponent<StatGameData>();
            if (null == _instance) _instance = obj.AddComponent<StatGameData>();

            return _instance; 
        }
    }

    //weekly
    public void IncreaseWeeklyData( string key, int data=1 )
    {
        string strWeekDay = DataStoreAgent.Instance().GetUserExtraConfString(DataStatKey.DATA_KEY_DALROVAN_WEEK_DAY);
        // Subtracting DayOfWeek moves back to the week's Sunday in UTC, e.g. Wednesday the 10th
        // gives Sunday the 7th, whose short date string is the week marker.
        System.DateTime time = System.DateTime.UtcNow.AddDays( -(int)System.DateTime.UtcNow.DayOfWeek );

        string strCurDayOfWeek = time.ToShortDateString();

        // On a new week the counter is overwritten with data, not added to, so the week's count
        // starts fresh.
        if ( null == strWeekDay || strWeekDay != strCurDayOfWeek )
        {
            DataStoreAgent.Instance().SetUserExtraConfString(DataStatKey.DATA_KEY_DALROVAN_WEEK_DAY, strCurDayOfWeek);
            DataStoreAgent.Instance().SetUserExtraConf( key, data );
        }
        else
        {
            IncreaseData( key, data );
        }
    }

    int getExtraData( string key )
    {
        // A key that was never stored counts as 0.
        int? storedValue = DataStoreAgent.Instance().GetUserExtraConf(key);
        if (storedValue.HasValue)
            return storedValue.Value;

        return 0;
    }

    //normal
    public void IncreaseData( string key, int data=1 )
    {
        int oldData = getExtraData( key );
            DataStoreAgent.Instance().SetUserExtraConf( key, oldData+data );
    }

    public void UpdateMaxData( string key, int data )
    {
        int oldData = getExtraData( key );
        // Only a larger value is stored, so the counter keeps the maximum seen.
        if( oldData < data )
            DataStoreAgent.Instance().SetUserExtraConf( key, data );
    }
}
