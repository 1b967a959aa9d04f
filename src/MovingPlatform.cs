/*
 * Moves the platform back and forth between its start position and `destination`, easing toward
 * the current goal each frame. The direction flips once it is within 0.05 units. An object whose
 * collider enters the trigger is parented to the platform so it rides along.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour {
	
	public Transform	destination;		
	public float		speed = 1.0F;
		
	private Vector3		origin;	
	private Vector3		vector;
	private Vector3		curPos;
	private bool		fromOrigin;
	private float		lerpTime;

	private Transform	rider;
	
	/// <summary>
	/// Only one rider at a time, and the whole root hierarchy of the entering collider is parented.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (rider == null)
		{
			rider = other.transform.root;			
			rider.parent = transform;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		Transform t = other.transform;
		while (t != null && t != rider) t = t.parent;
		if (rider != null && t == rider)
		{
			rider.transform.parent = null;
			rider = null;
		}
	}
	
	void Awake () 
	{
		fromOrigin = true;
		origin = transform.position;
	}

	public void SnapToOrigin()
	{
		transform.position = origin;
		fromOrigin = true;
	}

	public void SnapToDestination()
	{
		transform.position = destination.position;
		fromOrigin = false;
	}
	
	void Update () 
	{
		Vector3 goal = (fromOrigin) ? destination.position : origin;
		
		curPos = transform.position;
		
		// Moves a fraction `deltaTime / speed` of the remaining distance each frame, so a larger
		// `speed` is slower. With speed 2 and a 0.02 s frame, it closes 1% of the gap per frame.
		transform.position = Vector3.Lerp(curPos, goal, Time.deltaTime  / speed);
		
		if (Vector3.Distance(curPos, goal) < 0.05F)
		{
			fromOrigin = !fromOrigin;
		}
	}
}
