/*
 * When Killed runs, asks the required content requester on this object for content.
 */
using UnityEngine;
using PlayHaven;


[RequireComponent (typeof (PlayHavenContentRequester))]
public class PlayHavenEnemyKilledHandler : MonoBehaviour {
	void Killed () {
		PlayHavenContentRequester phr = GetComponent<PlayHavenContentRequester>();
		phr.Request ();
	}
}
