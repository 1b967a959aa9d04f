/*
 * Destroys objectToDestroy on DestroyObject; a null target is ignored.
 */
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour {
	public UnityEngine.Object objectToDestroy;
	void DestroyObject()
	{
		if( objectToDestroy != null )
			Destroy( objectToDestroy );
	}
}
