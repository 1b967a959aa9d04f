// Stand-in for prime31's Flurry plug-in for Android (analytics): a plain stand-in. Nothing is sent; each call is recorded
// in log (the parameters of an event as they were at the call).
using System.Collections.Generic;

public class FlurryAndroid
{
	public static readonly CallLog log = new CallLog();

	public static void onStartSession(string apiKey)
	{
		log.Add("onStartSession", apiKey);
	}

	public static void setLogEnabled(bool enable)
	{
		log.Add("setLogEnabled", enable);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		log.Add("logEvent", eventName, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		log.Add("logEvent", eventName, parameters, isTimed);
	}

	public static void endTimedEvent(string eventName)
	{
		log.Add("endTimedEvent", eventName);
	}

	public static void setUserID(string userId)
	{
		log.Add("setUserID", userId);
	}

	public static void onError(string errorId, string message, string errorClass)
	{
		log.Add("onError", errorId, message, errorClass);
	}
}
