/*
 * Bobs and spins an object whenever it is on screen. Awake disables the component, and the
 * visibility callbacks turn Update on only while a camera sees the renderer.
 */
using UnityEngine;

public class BounceAndRotateGeneric : MonoBehaviour {

	public bool bounce;
	public bool rotate;
	public float bounceDistance = 0.5f;
	public float rotateSpeed = 1f;
	
	private Vector3 originalPosition;
	private Vector3 pingpongpos;
	
	private Transform me;
	
	void Awake() {
		me = transform;
		originalPosition = me.position;
		pingpongpos = me.position;
		enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (bounce) {
			// Height oscillates from the start y up by bounceDistance and back; with 0.5 at time
			// 0.7, the offset is 0.3.
			pingpongpos.y = originalPosition.y + Mathf.PingPong (Time.time, bounceDistance);
			me.position = pingpongpos;
		}
		
		if (rotate) {
			transform.RotateAroundLocal (Vector3.up, rotateSpeed * Time.deltaTime);
		}
	}

	void OnBecameVisible() {
		enabled = true;
	}
	
	void OnBecameInvisible() {
		enabled = false;
	}
}
