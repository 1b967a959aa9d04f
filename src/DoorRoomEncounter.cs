/*
 * On OnPlayerEnteredRoom, closes the door and disables this trigger, then locks the door after
 * enterDelay. On OnRoomCleared, re-enables the trigger and unlocks the door after clearedDelay. A
 * delay of 0 or less acts immediately.
 */
using UnityEngine;

[RequireComponent(typeof(DoorController))]
public class DoorRoomEncounter : MonoBehaviour
{
	DoorController door;
	
	int uses = 0;
	public int maxUses = 1;

	public float enterDelay = 1f;
	public float clearedDelay = 1f;
	
	// Use this for initialization
	void Awake ()
	{
		door = GetComponent<DoorController>();
	}
	
	void OnPlayerEnteredRoom()
	{
		if (! enabled)
		{
			return;
		}
		
		door.CloseDoor();
		collider.enabled = false;
		
		if (enterDelay > 0)
		{
			Invoke("LockDoor", enterDelay);
		}
		else
		{
			LockDoor();
		}
	}
	
	void OnRoomCleared()
	{
		if (! enabled)
		{
			return;
		}

		collider.enabled = true;
		
		if (clearedDelay > 0)
		{
			Invoke ("UnlockDoor", clearedDelay);
		}
		else
		{
			UnlockDoor();
		}
	}
	
	void LockDoor()
	{
		door.IsLocked = true;
	
	}
	
	void UnlockDoor()
	{
		++uses;
		door.IsLocked = false;
		
		// After maxUses unlocks the component disables itself, so later room messages are ignored.
		if (uses == maxUses)
		{
			enabled = false;
		}
	}
}
