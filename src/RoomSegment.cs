/*
 * One trigger box of a room. It passes player enters and exits on to its room, and reports
 * non-player RoomObjects that leave the box so the room stops counting them.
 */
using UnityEngine;

[RequireComponent( typeof( BoxCollider ) )]
public class RoomSegment : MonoBehaviour
{
	protected Room room;
	protected BoxCollider box;
	public bool removeNonPlayersOnExit = true;

	public virtual void Reset()
	{
		collider.isTrigger = true;
		collider.gameObject.layer = LayerMask.NameToLayer( "Player" );
		if( room != null )
		{
			foreach( Transform child in transform )
			{
				RoomObject roomObject = child.GetComponent<RoomObject>();
				if( roomObject != null )
				{
					room.AddRoomObject( roomObject );
				}
			}
		}
	}

	private void Awake()
	{
		// Cached for the room's bounds check; Center fills it in if it is still null.
		box = (BoxCollider)collider;
	}

	public Room Room
	{
		get { return room; }
		set { room = value; }
	}
	public Vector3 Center
	{
		get
		{
			if( box == null )
				box = (BoxCollider)collider;
			return transform.position + box.center;
		}
	}

	protected virtual void OnTriggerEnter( Collider collider )
	{
		if( collider.tag == "Player" )
			room.OnPlayerEnter( collider.gameObject );
	}

	protected virtual void OnTriggerExit( Collider collider )
	{
		if( collider.tag == "Player" )
			room.OnPlayerExit( collider.gameObject );
		else if( removeNonPlayersOnExit )
		{
			RoomObject ro = collider.gameObject.GetComponent<RoomObject>();
			if( ro != null )
			{
				room.OnNonPlayerExit( ro );
			}
		}
	}
}
