/*
 * Drives a `NavMeshAgent` along a named waypoint group. `Start` looks the group up in
 * `WaypointManager` and, if `autoFollowWaypoints` is set, heads for the group's current waypoint.
 * Waypoint triggers then call `GoToWaypoint` with a pause. `OnGoToWaypoint`, `OnPausedAtWaypoint`
 * and `OnStopFollowingWaypoints` are sent to other components on this object. Disabling the
 * component stops following.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UnityEngine.NavMeshAgent))]
public class WaypointFollower : MonoBehaviour
{
	public string			waypointGroupName;
	public bool				autoFollowWaypoints	= true;

	NavMeshAgent			navMeshAgent;
	WaypointGroup			waypointGroup;
	/// <summary>
	/// Guards `FollowWaypoints` and `StopFollowingWaypoints` so that repeated calls do nothing
	/// until the state changes.
	/// </summary>
	bool					isFollowingWaypoints;
	
	void Awake()
	{
		navMeshAgent	= GetComponent<NavMeshAgent>();
	}
	
	void OnDisable()
	{
		StopFollowingWaypoints();
	}
	
	void Start ()
	{				
		// Groups register themselves in their `Awake`, which runs before this `Start`, so the
		// lookup can find them.
		waypointGroup = WaypointManager.Instance.WaypointGroupByName(waypointGroupName);
		
		if(waypointGroup)
		{
			if(autoFollowWaypoints)
			{
				FollowWaypoints();
			}
		}
		else if(Debug.isDebugBuild)
		{
			Debug.LogError("unable to locate waypoint group: " + waypointGroupName);
		}
	}
	
	public void FollowWaypoints()
	{
		if(!isFollowingWaypoints)
		{
			isFollowingWaypoints = true;
			GoToWaypoint(waypointGroup.CurrentWaypoint);
		}
	}
	
	public void GoToWaypoint(Waypoint waypoint)
	{
		// Checked again after a delayed call, so a follower disabled during a pause does not move.
		if(!enabled)
		{
			return;
		}

		if(waypoint != null)
		{
			navMeshAgent.SetDestination(waypoint.transform.position);						
			navMeshAgent.Resume();
			
			SendMessage("OnGoToWaypoint", waypoint, SendMessageOptions.DontRequireReceiver);
		}
		else if(Debug.isDebugBuild)
		{
			Debug.LogWarning("provided waypoint was not defined");
		}
	}
	
	IEnumerator GoToWaypointDelayed(Waypoint waypoint, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		GoToWaypoint(waypoint);		
	}
	
	/// <summary>
	/// A positive delay stops the agent in place, announces the pause, and sends it on after the
	/// wait. A delay of 0 or less goes immediately.
	/// </summary>
	public void GoToWaypoint(Waypoint waypoint, float delay)
	{
		if(delay > 0)
		{
			SendMessage("OnPausedAtWaypoint", SendMessageOptions.DontRequireReceiver);
			navMeshAgent.Stop();
			StartCoroutine(GoToWaypointDelayed(waypoint, delay));
		}
		else
		{
			GoToWaypoint(waypoint);
		}
	}
	
	public void StopFollowingWaypoints()
	{
		if(isFollowingWaypoints)
		{
			isFollowingWaypoints = false;
			navMeshAgent.Stop();					
			SendMessage("OnStopFollowingWaypoints", SendMessageOptions.DontRequireReceiver);
		}
	}
}
