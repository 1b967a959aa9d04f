/*
 * Tracks a room made of trigger segments. It counts the objects that must be destroyed, and tells
 * its room objects and RoomLinks listeners when the player is about to enter, enters, exits, is
 * done with or has cleared the room. Segments forward player triggers to OnPlayerEnter and
 * OnPlayerExit, which keep a counter so that overlapping segments count as one presence.
 * RoomObjects register in their Start through ObjectMustBeDestroyed, and each RoomObjectDestroyed
 * call lowers the count until the clear event fires at zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent( typeof( RoomLinks ) )]
[RequireComponent( typeof( BoxCollider ) )]
public class Room : RoomSegment
{
	public bool disableOnExitIfCleared;
	public List<RoomSegment> segments;
	public List<RoomObject> roomObjects;
	public bool silent;

	public delegate void RoomEventHandler( Room room );
	public static event RoomEventHandler OnRoomCleared;

	private RoomLinks links;
	/// <summary>
	/// Objects still to be destroyed; it is raised only for objects already listed in roomObjects.
	/// </summary>
	private int numAlive;
	private int playerInteractionCnt;
	/// <summary>
	/// True from the first entry until the room is cleared; while it is true, leaving and entering
	/// again sends no new OnPlayerEnteredRoom.
	/// </summary>
	private bool encounterActive;

	private void Awake()
	{
		links = GetComponent<RoomLinks>();

		// Links the segments to this room in Awake so their triggers report here.
		foreach( RoomSegment segment in segments )
		{
			segment.Room = this;
		}

		foreach( RoomObject ro in roomObjects )
		{
			if( ro != null )
				ro.SendMessage( "OnRoomAwake", this, SendMessageOptions.DontRequireReceiver );
		}
	}

	/// <summary>
	/// Rebuilds segments and roomObjects from the children. Each child RoomSegment is linked to
	/// this room; when there are none, the room serves as its own single segment.
	/// </summary>
	public override void Reset()
	{
		roomObjects.Clear();

		collider.isTrigger = true;
		collider.gameObject.layer = LayerMask.NameToLayer( "Player" );
		segments = new List<RoomSegment>();
		foreach( RoomSegment segment in GetComponentsInChildren<RoomSegment>() )
		{
			if( segment != this )
			{
				segment.Room = this;
				segments.Add( segment );
				segment.Reset();
			}
		}

		if( segments.Count == 0 )
		{
			// legacy support
			room = this;
			base.Reset();
			segments.Add( this );
		}
		else
		{
			foreach( Transform child in transform )
			{
				RoomObject roomObject = child.GetComponent<RoomObject>();
				if( roomObject != null && roomObject.enabled )
				{
					AddRoomObject( roomObject );
				}
			}
		}
	}

	protected override void OnTriggerEnter( Collider collider )
	{
		foreach( RoomObject ro in roomObjects )
		{
			if( ro != null )
				ro.SendMessage( "OnPlayerAboutToEnterRoom", SendMessageOptions.DontRequireReceiver );
		}

		foreach( RoomLinks.Listener listener in links.listeners )
		{
			listener.Send( "OnPlayerAboutToEnterRoom", this );
		}

		// Only a room acting as its own segment passes the trigger on for counting, because
		// otherwise its child segments already report the player and the count would be raised
		// twice.
		if( room == this )
		{
			base.OnTriggerEnter( collider );
		}
	}

	protected override void OnTriggerExit( Collider collider )
	{
		if( room == this )
		{
			base.OnTriggerExit( collider );
		}

		foreach( RoomObject ro in roomObjects )
		{
			if( ro != null )
				ro.SendMessage( "OnPlayerDoneWithRoom", SendMessageOptions.DontRequireReceiver );
		}

		foreach( RoomLinks.Listener listener in links.listeners )
		{
			listener.Send( "OnPlayerDoneWithRoom", this );
		}

		// Turns off every trigger once a cleared room is left, so no further enter or exit
		// messages arrive; numAlive is also zero for rooms that have nothing to destroy.
		if( numAlive == 0 && disableOnExitIfCleared == true )
		{
			base.collider.enabled = false;
			foreach( RoomSegment segment in segments )
			{
				segment.collider.enabled = false;
			}
		}
	}

	public bool IsPlayerInRoom
	{
		get { return playerInteractionCnt > 0; }
	}
	public void AddRoomObject( RoomObject obj )
	{
		if( roomObjects.Contains( obj ) == false )
		{
			obj.Room = this;
			roomObjects.Add( obj );
		}
	}
	public void ObjectMustBeDestroyed( RoomObject obj )
	{
		if( roomObjects.Contains( obj ) )
		{
			numAlive++;
		}
	}

	public void RoomObjectDestroyed( RoomObject obj )
	{
		if( obj.mustBeDestroyed == true )
		{
			obj.SendMessage( "OnRemovedFromRoom", SendMessageOptions.DontRequireReceiver );
			// The guard keeps numAlive from going below zero when an object reports twice or was
			// never counted.
			if( numAlive > 0 )
			{
				numAlive--;
				if( numAlive == 0 )
				{
					foreach( RoomLinks.Listener listener in links.listeners )
					{
						listener.Send( "OnRoomCleared", this );
					}
					if( OnRoomCleared != null )
						OnRoomCleared( this );
					encounterActive = false;
				}
			}
		}
	}
	public void OnPlayerEnter( GameObject player )
	{
		playerInteractionCnt++;
		// Only the first of several overlapping segments starts the encounter.
		if( playerInteractionCnt == 1 && encounterActive == false )
		{
			encounterActive = true;
			// activate all room objects
			foreach( RoomObject ro in roomObjects )
			{
				if( ro != null )
				{
					if( box != null )
					{
						// When box is set, a living object outside the room's box at the start of
						// the encounter is dropped from the count instead of being activated.
						if( box.bounds.Contains( ro.transform.position ) == false && ro.GetComponent<Stats>().IsAlive )
						{
							RoomObjectDestroyed( ro );
							continue;
						}
					}
					ro.SendMessage( "OnPlayerEnteredRoom", player, SendMessageOptions.DontRequireReceiver );
				}
			}
			foreach( RoomLinks.Listener listener in links.listeners )
			{
				listener.Send( "OnPlayerEnteredRoom", this );
			}
		}
	}

	public void OnPlayerExit( GameObject player )
	{
		playerInteractionCnt--;

		if( playerInteractionCnt == 0 )
		{
			foreach( RoomObject ro in roomObjects )
			{
				if( ro != null )
					ro.SendMessage( "OnPlayerExitedRoom", player, SendMessageOptions.DontRequireReceiver );
			}
			foreach( RoomLinks.Listener listener in links.listeners )
			{
				listener.Send( "OnPlayerExitedRoom", this );
			}
		}
	}

	public void OnNonPlayerExit( RoomObject obj )
	{
		RoomObjectDestroyed( obj );
	}
}
