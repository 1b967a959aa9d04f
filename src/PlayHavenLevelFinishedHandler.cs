/*
 * When LevelFinished is invoked on this object, it asks the required sibling content requester for
 * PlayHaven content.
 */
using UnityEngine;
using PlayHaven;

[RequireComponent(typeof(PlayHavenContentRequester))]
public class PlayHavenLevelFinishedHandler : MonoBehaviour {
	
	private void LevelFinished() 
	{
		PlayHavenContentRequester requester = GetComponent<PlayHavenContentRequester>();
		requester.Request();
	}
}
