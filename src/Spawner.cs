/*
 * Pooled Instantiate and Destroy: Destroy deactivates an object that Spawn made and keeps it for the next Spawn of
 * the same prefab, which places and activates it again (its OnEnable/OnDisable set it up anew). Anything else is
 * destroyed as usual.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Spawner
{
	private static Dictionary<GameObject, List<GameObject>> idle = new Dictionary<GameObject, List<GameObject>>();
	private static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

	public static GameObject Spawn( GameObject prefab, Vector3 position, Quaternion rotation )
	{
		List<GameObject> pool;
		if( idle.TryGetValue( prefab, out pool ) )
		{
			pool.RemoveAll( go => go == null );
			if( pool.Count > 0 )
			{
				GameObject go = pool[ pool.Count - 1 ];
				pool.RemoveAt( pool.Count - 1 );
				go.transform.position = position;
				go.transform.rotation = rotation;
				go.SetActive( true );
				return go;
			}
		}
		GameObject spawned = (GameObject)Object.Instantiate( prefab, position, rotation );
		prefabOf[ spawned ] = prefab;
		return spawned;
	}

	public static void Destroy( GameObject go )
	{
		GameObject prefab;
		if( go == null )
		{
			return;
		}
		if( !prefabOf.TryGetValue( go, out prefab ) )
		{
			Object.Destroy( go );
			return;
		}
		if( !go.activeSelf )
		{
			return;
		}
		go.SetActive( false );
		if( !idle.ContainsKey( prefab ) )
		{
			idle[ prefab ] = new List<GameObject>();
		}
		idle[ prefab ].Add( go );
	}
}
