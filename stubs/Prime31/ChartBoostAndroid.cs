// Stand-in for prime31's ChartBoost plug-in for Android (interstitial ads): a plain stand-in. No ad ever loads or shows;
// each call is recorded in log.
public class ChartBoostAndroid
{
	public static readonly CallLog log = new CallLog();

	public static void init(string appId, string appSignature)
	{
		log.Add("init", appId, appSignature);
	}

	public static void cacheInterstitial(string location)
	{
		log.Add("cacheInterstitial", location);
	}

	public static void showInterstitial(string location)
	{
		log.Add("showInterstitial", location);
	}
}
