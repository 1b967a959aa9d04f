/*
 * Unlocks the attached door when OnRoomCleared arrives, subject to the door's neverAllowUnlock
 * setting.
 */
using UnityEngine;

[RequireComponent (typeof(DoorController))]
public class DoorUnlockRoomCleared : MonoBehaviour
{
	void OnRoomCleared()
	{
		var door = GetComponent<DoorController>();
		door.IsLocked = false;
	}
}
