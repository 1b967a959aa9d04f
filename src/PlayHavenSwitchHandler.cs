/*
 * Requests PlayHaven content whenever any switch is toggled off; toggling on is ignored. It
 * subscribes to the static switch event only while enabled.
 */
using UnityEngine;
using PlayHaven;

[RequireComponent(typeof(PlayHavenContentRequester))]
public class PlayHavenSwitchHandler : MonoBehaviour {
	
	private void OnEnable() 
	{
		Switch.OnSwitchToggled += OnSwitchToggled;
	}
	
	private void OnDisable() 
	{
		Switch.OnSwitchToggled -= OnSwitchToggled;
	}
	
	private void OnSwitchToggled(Switch s, bool on) 
	{
		if (!on) {
			PlayHavenContentRequester requester = GetComponent<PlayHavenContentRequester>();
			requester.Request();
		}
	}
}
