/*
 * The fog over the level. Each frame the fog starts closed: while UpdateFog is true the revealers clear a
 * circle each with Reveal, and IsVisible tells whether a point lies (seen from above) inside a circle cleared
 * this frame, so that the visibility checkers hide whatever stands outside every circle. Setting ClearAll lifts
 * the whole fog for the next frame; switching the fog's object off (FPSDisplay's toggle) lifts it until it is back.
 */
using UnityEngine;
using System.Collections.Generic;

public class FogOfWar : MonoBehaviour
{
	public bool ClearAll;

	private List<Vector3> centres = new List<Vector3>();
	private List<float> radii = new List<float>();
	private int revealFrame = -1;
	private int clearFrame = -1;

	public bool UpdateFog
	{
		get { return enabled; }
	}

	void Update()
	{
		if( ClearAll )
		{
			clearFrame = Time.frameCount;
			ClearAll = false;
		}
	}

	public void Reveal( Vector3 position, float radius )
	{
		if( revealFrame != Time.frameCount )
		{
			revealFrame = Time.frameCount;
			centres.Clear();
			radii.Clear();
		}
		centres.Add( position );
		radii.Add( radius );
	}

	public bool IsVisible( Vector3 position )
	{
		if( clearFrame == Time.frameCount || !gameObject.activeInHierarchy )
		{
			return true;
		}
		if( revealFrame != Time.frameCount )
		{
			return false;
		}
		for( int i = 0; i < centres.Count; i++ )
		{
			Vector3 offset = position - centres[i];
			offset.y = 0f;
			if( offset.sqrMagnitude <= radii[i] * radii[i] )
			{
				return true;
			}
		}
		return false;
	}
}
