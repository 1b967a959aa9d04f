/*
 * Requests PlayHaven content from the sibling requester each time any room raises its static
 * cleared event. It listens only while enabled.
 */
using UnityEngine;
using PlayHaven;

[RequireComponent(typeof(PlayHavenContentRequester))]
public class PlayHavenRoomClearedHandler : MonoBehaviour {
	
	private void OnEnable() 
	{
		Room.OnRoomCleared += HandleRoomOnRoomCleared;
	}
	
	private void OnDisable() 
	{
		Room.OnRoomCleared -= HandleRoomOnRoomCleared;
	}
		
	private void HandleRoomOnRoomCleared (Room room)
	{
		PlayHavenContentRequester requester = GetComponent<PlayHavenContentRequester>();
		requester.Request();
	}
}
