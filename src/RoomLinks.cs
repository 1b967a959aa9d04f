/*
 * Holds the objects a room notifies. Each Listener passes a named message on as a SendMessage
 * without the room, as a BroadcastMessage that carries the room, or not at all when it is Disabled
 * or has no target.
 */
using System;
using UnityEngine;

public class RoomLinks : MonoBehaviour
{
	[Serializable]
	public class Listener
	{
		public GameObject listener;
		public MessageType messageType;
		public SendMessageOptions sendMessageOptions = SendMessageOptions.DontRequireReceiver;

		public void Send( string message, Room room )
		{
			if( listener != null )
			{
				switch( messageType )
				{
					case MessageType.Send:
						listener.SendMessage( message, sendMessageOptions );
						break;
					case MessageType.Broadcast:
						listener.BroadcastMessage( message, room, sendMessageOptions );
						break;
				}
			}
		}
	}

	public enum MessageType
	{
		Send, Broadcast, Disabled
	}

	public Listener[] listeners;
}
