/*
 * Pins a bone to its starting local pose by restoring it in LateUpdate, after animation has moved
 * it.
 */
using UnityEngine;

public class RigidBone : MonoBehaviour {
	
	private Transform me;
	
	Vector3 lockedPosition;
	Quaternion lockedRotation;
	
	void Awake() {
		
		me = transform;
		
		lockedPosition = me.localPosition;
		lockedRotation = me.localRotation;
	}

	void LateUpdate() {
		
		me.localPosition = lockedPosition;
		me.localRotation = lockedRotation;
	}
}
