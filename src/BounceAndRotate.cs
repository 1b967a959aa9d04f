/*
 * Bobs and spins an object only while it is on screen and switched on by Toggle. Awake disables
 * the component, so Update runs only after OnBecameVisible. Toggle stores the wanted state and
 * applies it only once the object has been visible.
 */
using UnityEngine;

public class BounceAndRotate : MonoBehaviour {

	public bool bounce;
	public bool rotate;
	public float bounceDistance = 0.5f;
	public float rotateSpeed = 1f;

	private Quaternion originalRotation;
	private Vector3 originalPosition;
	private Vector3 pingpongpos;

	private Transform me;

	private bool state;
	private bool becameVisibleAtSomePoint;

	void Awake() {
		me = transform;
		originalPosition = me.position;
		originalRotation = me.rotation;
		pingpongpos = me.position;
		enabled = false;
	}

	// Update is called once per frame
	void Update () {
		if (bounce) {
			// PingPong swings between 0 and bounceDistance; with 0.5 at time 0.7, it gives 0.3
			// above the start height.
			pingpongpos.y = originalPosition.y + Mathf.PingPong (Time.time, bounceDistance);
			me.position = pingpongpos;
		}

		if (rotate) {
			transform.RotateAroundLocal (Vector3.up, rotateSpeed * Time.deltaTime);
		}
	}

	public void Toggle(bool state) {
		this.state = state;

		// Switching off snaps the object back to the pose saved in Awake.
		if (!state) {
			me.position = originalPosition;
			me.rotation = originalRotation;
		}

		if (becameVisibleAtSomePoint) {
			enabled = state;
		}
	}

	void OnBecameVisible() {
		becameVisibleAtSomePoint = true;
		enabled = state;
	}

	void OnBecameInvisible() {
		enabled = false;
	}
}
