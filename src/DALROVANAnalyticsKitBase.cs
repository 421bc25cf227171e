/*
 * Defines the analytics interface the game calls: a singleton base component whose virtual methods
 * only log an error, so a subclass must override each one it uses. Awake registers whichever
 * instance wakes, and Instace() otherwise asks GameSingleton for the named subclass and casts it.
 */
using UnityEngine;
using System.Collections.Generic;

public enum UserGender
{
    /// <summary>
    /// Unknown is value 0, the default of an unset UserGender.
    /// </summary>
    Unknown,
    Male,
    Female
}

public class DALROVANAnalyticsKitBase : MonoBehaviour
{
    public DALROVANAnalyticsKitBase() { }

    private static DALROVANAnalyticsKitBase ins_;

    public static DALROVANAnalyticsKitBase Instace()
    {
        if (null == ins_)
            ins_ = (DALROVANAnalyticsKitFlurry)GameSingleton.GetInstance("DALROVANAnalyticsKitFlurry");
        return ins_;
    }

    //Unity call 
    protected virtual void Awake()
    {
        // The last instance to wake replaces ins_; a subclass that overrides Awake must call
        // base.Awake to stay registered.
        ins_ = this;
    }

    protected virtual void Start()
    {

    }

    protected virtual void OnDestroy()
    {

    }

    //Basic Functions
    public virtual void StartSession()
    {
        // Base methods only log and return, recording nothing, so a call that reaches them shows
        // up as an error in the log.
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void LogAppVersion(string version)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void LogEvent(string eventName)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void BeginLogEvent(string eventName)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void BeginLogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void EndLogEvent(string eventName)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void EndLogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void LogError(string errorID, string message)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void LogUserID(string userID)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void LogUserAge(int age)
    {
        Debug.LogError("do NOT invoke Base class method");
    }

    public virtual void LogUserGender(UserGender gender)
    {
        Debug.LogError("do NOT invoke Base class method");
    }
}
