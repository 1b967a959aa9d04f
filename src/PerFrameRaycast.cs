/*
 * Raycasts forward without a range limit, each frame and on enable, and stores the hit.
 */
using UnityEngine;

public class PerFrameRaycast : PerFrameCast {
	
	void Update () {
    Physics.Raycast (tr.position, tr.forward, out hitInfo, float.PositiveInfinity, layerMask);
	}
	
	void OnEnable () {
		Update ();
	}
}
