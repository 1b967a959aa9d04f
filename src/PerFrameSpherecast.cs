/*
 * Sweeps a sphere of the given radius forward each frame without a range limit, and draws that
 * sphere when selected.
 */
using UnityEngine;

public class PerFrameSpherecast : PerFrameCast {
	public float radius = 1f;
	
	void Update () {
    Physics.SphereCast (tr.position, radius, tr.forward, out hitInfo, float.PositiveInfinity, layerMask);
	}
	
	void OnDrawGizmosSelected () {
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere (transform.position, radius);
	}
}
