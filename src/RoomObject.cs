/*
 * Marks an object as belonging to a room. In Start it registers with its room if it must be
 * destroyed before the room counts as cleared. When no room is assigned, it searches colliders
 * within radius 1 for a RoomSegment and joins that segment's room.
 */
using UnityEngine;

public class RoomObject : MonoBehaviour
{
	public bool mustBeDestroyed;
	public WhenToNotifyDestroyed whenToNotifyDestroy;
	public Room room;
	[HideInInspector]
	public bool destroyedMessageAlreadySent = false;
	public bool autoDetectRoomIfNecessary = true;

	private void Reset()
	{
		AutoDetectRoom();
	}

	private void AutoDetectRoom()
	{
		// Every segment found is joined in turn, so the last overlapping one found decides the
		// room.
		Collider[] colliders = Physics.OverlapSphere( this.transform.position, 1 );
		foreach( Collider col in colliders )
		{
			RoomSegment seg = col.gameObject.GetComponentInChildren<RoomSegment>();
			if( seg != null )
			{
				room = seg.Room;
				room.AddRoomObject( this );
			}
		}
	}

	private void Start()
	{
		if( room == null && autoDetectRoomIfNecessary == true )
		{
			AutoDetectRoom();
			if( Debug.isDebugBuild )
				Debug.LogWarning( "room object had to locate it's own room" );
		}

		if( room != null && mustBeDestroyed == true )
		{
			room.ObjectMustBeDestroyed( this );
		}
	}

	private void OnDisable()
	{
		if( whenToNotifyDestroy == WhenToNotifyDestroyed.Disable )
			NotifyRoom();
	}

	private void OnDestroy()
	{
		if( whenToNotifyDestroy == WhenToNotifyDestroyed.Destroy )
			NotifyRoom();
	}

	// An Enemy reports its own death and sets destroyedMessageAlreadySent, so its later deactivation is not counted again.
	private void NotifyRoom()
	{
		if( room != null && destroyedMessageAlreadySent == false )
		{
			destroyedMessageAlreadySent = true;
			room.RoomObjectDestroyed( this );
		}
	}

	public Room Room
	{
		get { return room; }
		set { room = value; }
	}

	public enum WhenToNotifyDestroyed
	{
		Disable,	// when OnDisable is called by a disconnect from the scene, we notify the room
		Destroy,	// when OnDestroy is called, we notify the room
		Never		// some other part of the code will notify the room when this object is destroyed/invalid
	}
}
