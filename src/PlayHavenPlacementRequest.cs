/*
 * A trigger volume that requests PlayHaven content whenever a collider enters it. Awake moves the
 * object to the "Player" layer. The component can disable its own collider after the first entry.
 */
using UnityEngine;
using PlayHaven;

public class PlayHavenPlacementRequest : MonoBehaviour 
{	
	public bool disableTriggerWhenActivated = false;
	
	private PlayHavenContentRequester contentRequester;
	
	private void Awake() 
	{	
		gameObject.layer = LayerMask.NameToLayer("Player");
		contentRequester = GetComponent<PlayHavenContentRequester>();
	}
	
	private void OnTriggerEnter(Collider collider) 
	{
		contentRequester.Request();
		
		if (disableTriggerWhenActivated) {	
			gameObject.collider.enabled = false;
		}
	}
}
