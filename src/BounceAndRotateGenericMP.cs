/*
 * Bobs and spins a prop, but only while a camera can see it, because the visibility callbacks
 * switch Update on and off.
 */
using UnityEngine;

public class BounceAndRotateGenericMP : MonoBehaviour {
	public float bounceDistance = 0.5f;
	public float rotateSpeed = 1f;
	public bool bounce;
	public bool rotate;

	
	private Vector3 originalPosition;
	private Vector3 pingpongpos;

	// cache
	private Transform me;

	void Start () {
		me = transform;
		originalPosition = me.position;
		pingpongpos = me.position;
		
		// Stays disabled until OnBecameVisible, after the start position has been recorded.
		enabled = false; // by default, start out disabled
	}
	
	void Update () {
		if(bounce) {
			// PingPong moves between 0 and bounceDistance at one unit per second, so with 0.5 the
			// prop rises half a unit over half a second and then falls.
			pingpongpos.y = originalPosition.y + Mathf.PingPong(Time.time, bounceDistance);
			me.position = pingpongpos;
		}

		if(rotate)
			transform.RotateAroundLocal(Vector3.up, rotateSpeed * Time.deltaTime);
	}
	
	// optimize by only animating when visible
	void OnBecameVisible() {
		enabled = true;
	}
	
	// optimize by only animating when visible
	void OnBecameInvisible() {
		enabled = false;
	}
}
