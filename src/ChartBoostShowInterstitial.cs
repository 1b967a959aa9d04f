/*
 * Asks Chartboost for an interstitial on start, but only when the downloaded settings have that
 * network switched on.
 */
using UnityEngine;

/// <summary>
/// ChartBoost show interstitial.
/// http://www.chartboost.com
/// </summary>
public class ChartBoostShowInterstitial : MonoBehaviour {
    public string location;
	
    void Start() {
        if (AdNetworkManager.Instance.chartBoost) {
        	if (Debug.isDebugBuild)
        		Debug.Log("Showing ChartBoost interstitial.");
        	// An empty location is passed as null.
        	ChartBoostAndroid.showInterstitial(string.IsNullOrEmpty(location) ? null : location);
        }
    }
}
