/*
 * When a collider on the Player layer leaves this trigger, the assigned door is locked. With
 * useOnce, this trigger's collider is then disabled so the lock happens only once.
 */
using UnityEngine;

public class DoorLocker : MonoBehaviour
{
	public DoorController door;
	public bool useOnce;
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			door.IsLocked = true;
			if (useOnce)
			{
				collider.enabled = false;
			}
		}
	}
}
