/*
 * The laser sight of a weapon: every frame it casts a ray along this object's forward direction, stretches its
 * line renderer from here to the first thing hit (or to maxDistance) and puts the pointer dot there. Armory
 * switches it, the line and the pointer's renderer on when the player owns the laser sight.
 */
using UnityEngine;

public class LaserScope : MonoBehaviour
{
	public GameObject pointer;
	public float maxDistance = 30f;
	public LayerMask layersToIgnore;

	private Transform me;
	private LineRenderer line;

	void Awake()
	{
		me = transform;
		line = GetComponentInChildren<LineRenderer>();
	}

	void LateUpdate()
	{
		float distance = maxDistance;
		RaycastHit hit;
		if( Physics.Raycast( me.position, me.forward, out hit, maxDistance, ~layersToIgnore.value ) )
		{
			distance = hit.distance;
		}

		Vector3 end = me.position + me.forward * distance;
		if( line )
		{
			if( line.useWorldSpace )
			{
				line.SetPosition( 0, me.position );
				line.SetPosition( 1, end );
			}
			else
			{
				line.SetPosition( 0, line.transform.InverseTransformPoint( me.position ) );
				line.SetPosition( 1, line.transform.InverseTransformPoint( end ) );
			}
		}

		// Remote players in multiplayer lose their pointer (WeaponManagerMP destroys it).
		if( pointer )
		{
			pointer.transform.position = end;
		}
	}
}
