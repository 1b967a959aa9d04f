/*
 * On start, writes a debug-build log line when the settings flag for Flurry is on.
 */
using UnityEngine;

/// <summary>
/// Flurry ads show interstitial.
/// http://www.flurry.com
/// </summary>
public class FlurryAdsShowInterstitial : MonoBehaviour {
    public string location;

    void Start() {
        if (AdNetworkManager.Instance.flurry) {
            if (Debug.isDebugBuild)
                Debug.Log("Showing Flurry interstitial.");
        }
    }
}
