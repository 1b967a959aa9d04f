/*
 * Subscribes to the player's Stats death event in Start and requests content from the attached
 * content requester on each death. On destroy it unsubscribes through the Stats reference it kept.
 */
using UnityEngine;
using PlayHaven;

[RequireComponent (typeof (PlayHavenContentRequester))]
public class PlayHavenDeathHandler : MonoBehaviour {
	private Stats stats;
	
	void Start () {
    Player p = Player.Instance;
		if (p != null) {
			stats = p.Stats;
			if (stats != null) {
				stats.OnDied += OnPlayerDied;
			}
		}
	}
	
	void OnDestroy () {
		if (stats != null) {
			stats.OnDied -= OnPlayerDied;
		}
	}
	
	void OnPlayerDied (Stats stats) {
		PlayHavenContentRequester ph = GetComponent<PlayHavenContentRequester>();
		ph.Request();
	}
}
