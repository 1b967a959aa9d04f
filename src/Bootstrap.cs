/*
 * Runs the startup sequence once as a coroutine, then loads nextScene. The order is: an optional
 * reachability ping, then saved data, localization, analytics, ad settings and keys, the chosen ad
 * network, stored glory data, and finally virtual goods. Network-dependent steps run only when the
 * ping step leaves the network reachable. The object survives scene loads so the coroutine can
 * finish.
 */
using UnityEngine;
using System.Collections;

public class Bootstrap : MonoBehaviour
{	
	public bool forcePingAttempt = false;
	public bool maskNetworkReachable = false;
	public string nextScene = "menu";
	/// <summary>
	/// Cleared by either virtual-goods fetch handler. The coroutine polls this flag while a remote
	/// fetch is pending.
	/// </summary>
	bool waiting = false;
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		StartCoroutine(Do());
	}
	
	IEnumerator Do()
	{
		var networkManager = NetworkManager.Instance;
		// check for online
		if (forcePingAttempt || (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork))
		{
			// A ping is attempted only when forced or when the device is on a carrier data
			// network. Otherwise, reachability is whatever NetworkManager already reports.
			yield return StartCoroutine(networkManager.PingEndpoint());
		}
		
		// set to sticky flag
		var networkIsReachable = networkManager.IsNetworkReachable;
		
		// init data manager
		if (Debug.isDebugBuild)
		{
			Debug.Log("Bootstrap: data manager");
		}
		var dm = DataManager.instance;
		dm.LoadProgress();
        // Polls once per frame until the saved progress has loaded; there is no timeout.
        while (! dm.IsReady)
        {
            yield return null;
        }
		
		// init localization manager
		if (Debug.isDebugBuild)
		{
			Debug.Log("Bootstrap: localization");
		}
		var lm = LocalizationManager.instance;
		lm.Initialize();
		yield return null;
		
		// init analytics (flurry)
		if (Debug.isDebugBuild)
		{
			Debug.Log("Bootstrap: Flurry analytics");
		}
		var flurry = new AnalyticsFlurry();
		// Analytics is initialized only in non-debug builds.
		if (! Debug.isDebugBuild)
		{
			flurry.Initialize(null);
		}

		// init ads config
		if (Debug.isDebugBuild)
		{
			Debug.Log("Bootstrap: Ad network manager");
		}
		if (networkIsReachable)
		{
			yield return StartCoroutine(AdNetworkManager.Instance.DownloadConfiguration());
		}
		
		// init play-haven
		var ph = PlayHavenManager.instance;		
		// Keys stored in PlayerPrefs take precedence; the manager's Android fields are the
		// fallback.
		var token = PlayerPrefs.GetString("ph-token", ph.tokenAndroid);
		var secret = PlayerPrefs.GetString("ph-secret", ph.secretAndroid);
		PlayHavenManager.instance.SetKeys(token, secret);
		if (networkIsReachable) 
		{
			ph.OpenNotification();
		}

		// init ChartBoost
		if (AdNetworkManager.Instance.chartBoost)
		{
			// Only one ad network branch runs, and the first set flag wins. The middle branch only
			// logs.
			if (Debug.isDebugBuild)
			{
				Debug.Log("Bootstrap: Chartboost");
			}
			ChartBoostAndroid.init ("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
			ChartBoostAndroid.cacheInterstitial ("launch");
		}
		else if (AdNetworkManager.Instance.flurry)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("Bootstrap: FlurryAds");
			}
		}
		else if (AdNetworkManager.Instance.tapJoy)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("Bootstrap: TapJoy");
			}
			TapjoyAndroid.init("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY", true);
		}

        var glory = GloryManager.instance;
        if (glory != null)
        {
            glory.LoadFromLocal();
        }

		// init virtual goods
		if (Debug.isDebugBuild)
		{
			Debug.Log ("Bootstrap: VGF");
		}

        var vgm = VirtualGoodsManager.instance;
		
		// facilitator for editor/standalone
		if (Application.isEditor)
		{
			// In the editor, a stub purchase facilitator is installed before Initialize runs.
			vgm.PurchaseFacilitator = new PurchaseFacilitatorStub();
			vgm.PurchaseFacilitator.Initialize(null);
		}

        vgm.Initialize();
		if (networkIsReachable)
		{
            // The handlers are subscribed before the fetch starts, so a fetch that completes
            // immediately still clears the waiting flag.
            VirtualGoodsManager.OnRemoteXMLDataFetchError += HandleVirtualGoodsManagerOnRemoteXMLDataFetchError;
            VirtualGoodsManager.OnRemoteXMLDataFetchDone += HandleVirtualGoodsManagerOnRemoteXMLDataFetchDone;

            if (vgm.permitOnlinePatch)
            {
                // The return value tells whether a remote fetch is pending. If no fetch is
                // pending, local data loads right away below.
                waiting = vgm.UpdateFromRemoteData();
            }
            else
            {
                waiting = false;
            }

			if (! waiting)
			{
				vgm.LoadFromLocal();
				vgm.AnalyticsFacilitator = AnalyticsFacilitator.instance;
			}
			// Checks every 0.5 s until a handler clears the flag; the loop has no timeout.
			while (waiting)
			{
				yield return new WaitForSeconds(0.5f);
			}

            VirtualGoodsManager.OnRemoteXMLDataFetchError -= HandleVirtualGoodsManagerOnRemoteXMLDataFetchError;
            VirtualGoodsManager.OnRemoteXMLDataFetchDone -= HandleVirtualGoodsManagerOnRemoteXMLDataFetchDone;
		}
			
		vgm.InitFromAppStore();
		
		Application.LoadLevel(nextScene);
		// This removes only the component; the GameObject stays alive because of
		// DontDestroyOnLoad.
		Destroy(this);
	}

    /// <summary>
    /// Success and error are handled the same way: both load local data, attach analytics, and stop
    /// the wait.
    /// </summary>
    void HandleVirtualGoodsManagerOnRemoteXMLDataFetchDone(VirtualGoodsManager vgm)
    {
        vgm.LoadFromLocal();
        vgm.AnalyticsFacilitator = AnalyticsFacilitator.instance;
        waiting = false;
    }

    void HandleVirtualGoodsManagerOnRemoteXMLDataFetchError(VirtualGoodsManager vgm, string error)
    {
        vgm.LoadFromLocal();
        vgm.AnalyticsFacilitator = AnalyticsFacilitator.instance;
        waiting = false;
    }
}
