/*
 * Collects errors for crash reporting: SetupExceptionHandling routes Unity log messages and
 * unhandled exceptions of the app domain into ReportCrash, and UnSetupExceptionHandling stops the
 * log routing. The component is kept across scene loads, and main returns the latest awakened
 * instance, or null before any Awake.
 */
using UnityEngine;
using System;

public class ExceptionMon : MonoBehaviour
{
	private UnhandledExceptionEventHandler unhandledExceptionEventHandler;
	private bool _isExceptionHandlingSetup = false;
	private static ExceptionMon _instance;
	public static ExceptionMon main{
		get{
			return _instance;
		}
	}
	private void Awake(){
		useGUILayout=false;
		DontDestroyOnLoad(this);
		_instance=this;
	}
	
	public void SetupExceptionHandling(){
		Application.RegisterLogCallback (new Application.LogCallback (LogCallbackHandler));
		// The delegate is created once and reused for every subscription.
		if (unhandledExceptionEventHandler == null)
			unhandledExceptionEventHandler = new UnhandledExceptionEventHandler (LogUnhandledException);
		AppDomain.CurrentDomain.UnhandledException -= unhandledExceptionEventHandler;
		AppDomain.CurrentDomain.UnhandledException += unhandledExceptionEventHandler;
	}
	private void LogUnhandledException (object sender, UnhandledExceptionEventArgs args){
		// Only an object that is an Exception is reported; anything else is ignored.
		if ((args == null) || (args.ExceptionObject == null) || !(args.ExceptionObject is Exception))
			return;
		try {
			Exception e = (Exception)args.ExceptionObject;
			ReportCrash (e.Message, e.ToString ());
		} catch (Exception e) {
			ReportCrash (e.Message, e.ToString ());
		}
	}
	public void UnSetupExceptionHandling(){
		Application.RegisterLogCallback (null);
		AppDomain.CurrentDomain.UnhandledException -= unhandledExceptionEventHandler;
		_isExceptionHandlingSetup = false;
	}
	private void LogCallbackHandler (string condition, string stackTrace, LogType type){
		// We are only interested in exceptions and errors
		if (type == LogType.Exception || type == LogType.Error)
			// Report stack trace:
			ReportCrash (condition, stackTrace);
	}
	private void ReportCrash (string message, string stack){
		try{
		}catch (Exception e){
			Debug.Log("Report Crash: " + e.ToString());
		}
	}
}
