/*
 * On start, fires one content request through the required sibling requester, but only when the
 * PlayHaven settings flag is on.
 */
using UnityEngine;
using PlayHaven;

/// <summary>
/// PlayHaven launch placement.
/// http://www.playhaven.com
/// </summary>
[RequireComponent (typeof(PlayHavenContentRequester))]
public class PlayHavenLaunchPlacement : MonoBehaviour {
	void Start() {
		if (AdNetworkManager.Instance.playHaven) {
			PlayHavenContentRequester playHavenContentRequester = GetComponent<PlayHavenContentRequester>();
			playHavenContentRequester.Request();
		}
	}
}
