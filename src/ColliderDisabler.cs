/*
 * Turns off the assigned collider when DisableCollider is called or sent as a message; does
 * nothing if no collider is set.
 */
using UnityEngine;

public class ColliderDisabler : MonoBehaviour
{
	public Collider colliderToDisable;
	
	void DisableCollider ()
	{
		if (colliderToDisable != null)
		{
			colliderToDisable.enabled = false;
		}
	}
}
