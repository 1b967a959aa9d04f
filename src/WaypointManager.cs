/*
 * Scene-wide registry mapping names to WaypointGroup objects. Instance finds the scene's manager
 * on first use and caches it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointManager : MonoBehaviour
{
	private static WaypointManager instance;

	public static WaypointManager Instance
	{
		get
		{
			// Unity's bool test also treats a destroyed instance as missing, so the search runs
			// again; if none is found an error is logged and null returned.
			if(!instance)
			{
				instance = FindObjectOfType(typeof(WaypointManager)) as WaypointManager;
				if(!instance)
					Debug.LogError("unable to locate waypoint manager in the scene");
			}
			
			return instance;
		}
	}
	
	private Dictionary<string, WaypointGroup> waypointGroups = new Dictionary<string, WaypointGroup>();
	public Dictionary<string, WaypointGroup> WaypointGroups
	{
		get
		{
			return waypointGroups;
		}
	}
	
	public WaypointGroup WaypointGroupByName( string name )
	{
		// An unknown name yields null instead of throwing.
		if( waypointGroups.ContainsKey( name ) )
			return waypointGroups[name];
		else
			return null;
	}
}
