/*
 * Holds an ordered list of waypoints with one shared current index. In `Awake` it registers itself
 * with `WaypointManager` under its `name` field and gives each waypoint a reference back to the
 * group. Because the index is shared, every follower and waypoint reading `NextWaypoint` advances
 * the same position. Gizmos draw the route as a closed loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointGroup : MonoBehaviour
{
	/// <summary>
	/// `new` hides the inherited object name, so registration uses this Inspector field, not the
	/// GameObject's name.
	/// </summary>
	public new string		name;
	public List<Waypoint> 	waypoints;
	public int				initialWaypoint;	
	public bool				randomizeNext;
	public bool				randomizeInitial;

	int						currentWaypoint;
	
	void Awake()
	{
		currentWaypoint = initialWaypoint;
		
		if(randomizeInitial)
		{
			// The integer `Random.Range` excludes its upper bound, so the result is a valid index.
			currentWaypoint = Random.Range(0, waypoints.Count);
		}
		
		WaypointManager manager = WaypointManager.Instance;
		
		manager.WaypointGroups.Add(name, this);
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("waypoint group added to waypoint manager: " + name);
		}

		foreach(Waypoint waypoint in waypoints)
		{
			waypoint.WaypointGroup = this;
		}
	}
	
	public Waypoint CurrentWaypoint
	{
		get
		{
			return waypoints[currentWaypoint];
		}
	}
	
	/// <summary>
	/// Reading this property changes state, so each read advances the shared index. With
	/// `randomizeNext`, it redraws until the index differs from the old one, and a single-entry
	/// list returns that same entry. Sequentially, with 3 waypoints and index 2, it wraps to 0.
	/// </summary>
	public Waypoint NextWaypoint
	{
		get
		{
			Waypoint	waypoint;

			if(randomizeNext)
			{
				if(waypoints.Count > 1)
				{
					int oldWaypoint = currentWaypoint;

					do
					{
						currentWaypoint = Random.Range(0, waypoints.Count);
					}
					while(currentWaypoint == oldWaypoint);
				}
	
				waypoint = waypoints[currentWaypoint];			
			}
			else
			{
				currentWaypoint++;
				
				if(currentWaypoint == waypoints.Count)
				{
					currentWaypoint = 0;
				}
				
				waypoint = waypoints[currentWaypoint];
			}

			return waypoint;
		}
	}

	/// <summary>
	/// Lines connect consecutive waypoints and then the last one back to the first. A list with
	/// fewer than 2 entries draws nothing.
	/// </summary>
	void OnDrawGizmos()
	{
		if(waypoints != null)
		{
			Gizmos.color = Color.magenta;
			
			int length = waypoints.Count;
			if(length > 1)
			{
				Waypoint start		= waypoints[0];
				Waypoint previous	= waypoints[0];
				
				for (int i = 1; i < waypoints.Count; ++i)
				{
					Gizmos.DrawLine(previous.transform.position, waypoints[i].transform.position);
					previous = waypoints[i];
				}
				
				Gizmos.DrawLine(previous.transform.position, start.transform.position);
			}
		}
	}
}
