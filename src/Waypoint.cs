/*
 * A trigger sphere on a waypoint route. When an enabled `WaypointFollower` on the entering object
 * or its children arrives, it is either stopped, or sent to the group's next waypoint after a
 * random pause.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class Waypoint : MonoBehaviour
{
	public float	triggerRadius		= 0.2F;
	public bool		stopHere			= false;
	public float	pauseAndWaitForMin	= 0.0F;
	public float	pauseAndWaitForMax	= 0.0F;
	
	WaypointGroup	waypointGroup;
	
	void Awake ()
	{
		Reset();
	}

	/// <summary>
	/// Also used as Unity's editor reset callback, so the sphere is sized to `triggerRadius` both
	/// in the editor and at `Awake`.
	/// </summary>
	void Reset()
	{
		SphereCollider collider = (SphereCollider) base.collider;
		
		collider.radius		= triggerRadius;		
		base.collider.isTrigger = true;
	}

	public WaypointGroup WaypointGroup
	{
		set
		{
			waypointGroup = value;
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		WaypointFollower follower = collider.gameObject.GetComponentInChildren<WaypointFollower>();
		if((follower != null) && follower.enabled)
		{
			if(stopHere)
			{
				follower.StopFollowingWaypoints();
			}
			else
			{
				// Reading `NextWaypoint` advances the group's shared index. The pause is drawn
				// between min and max, and with both at 0 the follower moves on immediately.
				follower.GoToWaypoint(waypointGroup.NextWaypoint, Random.Range(pauseAndWaitForMin, pauseAndWaitForMax));
			}
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.616F, 0.859F, 0.973F, 0.75F);
		Gizmos.DrawSphere(transform.position, 0.2F);		
	}
}
