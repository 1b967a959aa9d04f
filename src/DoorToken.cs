/*
 * Reports to its door, once, when this object is disabled, then forgets the door so the count
 * isn't lowered twice.
 */
using UnityEngine;

public class DoorToken : MonoBehaviour
{
	public GameObject door;
	
	void OnDisable()
	{
		if (door)
		{
			door.SendMessage("OnDoorTokenDisabled");
			door = null;
		}
	}
}
