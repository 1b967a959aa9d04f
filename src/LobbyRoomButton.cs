/*
 * When the press is released, a null room creates a new game and any other room is joined.
 */
using UnityEngine;

public class LobbyRoomButton : MonoBehaviour 
{
	public Lobby lobby;
	public RoomInfo room;
	
	private void OnPress( bool isPressed )
	{
		if( isPressed == false )
		{
			if( room == null )
			{
				lobby.CreateGame();
			}
			else
			{
				lobby.JoinGame( room );
			}
		}
	}
}
