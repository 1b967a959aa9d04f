// Stand-in for prime31's Etcetera plug-in for Android (the device's review prompt, e-mail composer and web view): a plain
// stand-in. Nothing is shown; each call is recorded in log.
public class EtceteraAndroid
{
	public static readonly CallLog log = new CallLog();

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, string appPackageName, bool option)
	{
		log.Add("askForReview", launchesUntilPrompt, hoursUntilFirstPrompt, hoursBetweenPrompts, title, message, appPackageName, option);
	}

	public static void showEmailComposer(string toAddress, string subject, string body, bool isHTML)
	{
		log.Add("showEmailComposer", toAddress, subject, body, isHTML);
	}

	public static void showWebView(string title, string url)
	{
		log.Add("showWebView", title, url);
	}
}
