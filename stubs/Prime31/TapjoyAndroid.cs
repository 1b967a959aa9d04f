// Stand-in for prime31's Tapjoy plug-in for Android (full-screen ads): a plain stand-in. No ad ever loads, so
// fullScreenAdDidLoadEvent is never raised; each call is recorded in log.
using System;

public class TapjoyAndroid
{
	public static readonly CallLog log = new CallLog();

	public static void init(string appId, string secretKey, bool option)
	{
		log.Add("init", appId, secretKey, option);
	}

	public static void getFullScreenAd()
	{
		log.Add("getFullScreenAd");
	}

	public static void showFullScreenAd()
	{
		log.Add("showFullScreenAd");
	}
}

public class TapjoyAndroidManager
{
	public static event Action<bool> fullScreenAdDidLoadEvent;
}
