/*
 * Keeps this object's collider off from Awake until an OnRoomCleared message turns it back on.
 */
using UnityEngine;

public class ColliderEnableRoomCleared : MonoBehaviour
{
	void Awake()
	{
		if (collider)
		{
			collider.enabled = false;
		}
	}
	void OnRoomCleared()
	{
		if (collider)
		{
			collider.enabled = true;
		}
	}
}
