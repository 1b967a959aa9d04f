/*
 * Hides this object's renderer in Awake and shows it again when OnRoomCleared arrives.
 */
using UnityEngine;

public class ObjectRenderRoomCleared : MonoBehaviour
{
	void Awake()
	{
		renderer.enabled = false;
	}
	void OnRoomCleared()
	{
		renderer.enabled = true;
	}
}
