/*
 * Sends the configured message, with the room, to every listener on that room's RoomLinks once at
 * Start.
 */
using UnityEngine;

public class SendSignalOnStart : MonoBehaviour
{
	public Room room;
	public string message;

	private RoomLinks links;

	private void Start()
	{
		links = room.GetComponent<RoomLinks>();
		if( links )
		{
			foreach( RoomLinks.Listener listener in links.listeners )
			{
				listener.Send( message, room );
			}
		}
	}
}
