/*
 * On start, gets the shared analytics kit and logs two events: one plain, and one with a single
 * key-value parameter.
 */
using System.Collections.Generic;
using UnityEngine;

public class testFlurry : MonoBehaviour
{
    DALROVANAnalyticsKitBase ak;
    // Use this for initialization
    void Start()
    {
        ak = DALROVANAnalyticsKitBase.Instace();
        ak.LogEvent("testEvent");
        ak.LogEvent("testEventWithArg", new Dictionary<string, string> { { "k", "v" } });
    }
}
