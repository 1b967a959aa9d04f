/*
 * Asks the sibling PlayHaven content requester for content each time the armory raises its static
 * out-of-ammo event. It listens only while enabled.
 */
using UnityEngine;
using PlayHaven;

[RequireComponent(typeof(PlayHavenContentRequester))]
public class PlayHavenOutOfAmmoHandler : MonoBehaviour 
{
	private void OnEnable() 
	{
		Armory.OnRanOutOfAmmo += OnRanOutOfAmmo;
	}
	
	private void OnDisable() 
	{
		Armory.OnRanOutOfAmmo -= OnRanOutOfAmmo;
	}
	
	private void OnRanOutOfAmmo() 
	{
		PlayHavenContentRequester requester = GetComponent<PlayHavenContentRequester>();
		requester.Request();
	}
}
