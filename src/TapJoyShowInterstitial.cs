/*
 * On start, when Tapjoy is enabled, requests a full-screen ad and shows it once the load event
 * fires.
 */
using UnityEngine;

/// <summary>
/// TapJoy show interstitial.
/// http://www.tapjoy.com
/// </summary>
public class TapJoyShowInterstitial : MonoBehaviour {
    void Start() {
        if (AdNetworkManager.Instance.tapJoy) {
            TapjoyAndroidManager.fullScreenAdDidLoadEvent += HandleAdDidLoadEventAndroid;
            TapjoyAndroid.getFullScreenAd();
        }
    }

    void HandleAdDidLoadEventAndroid(bool yes) {                
        if (Debug.isDebugBuild)
            Debug.Log("Showing TapJoy interstitial.");

        // Unsubscribing before showing keeps a later load event from showing the ad a second time.
        TapjoyAndroidManager.fullScreenAdDidLoadEvent -= HandleAdDidLoadEventAndroid;

        TapjoyAndroid.showFullScreenAd();
    }	
}
