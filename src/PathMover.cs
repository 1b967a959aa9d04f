/*
 * Moves a point along a path of positions at a constant speed. StartMoving sets the start time and the speed;
 * GetPosition gives the point reached at a time along the first PathLength positions of Path (the current
 * position when the path is empty), and IsDone turns true once the end is reached.
 */
using UnityEngine;

public class PathMover
{
	public Vector3[] Path { get; set; }
	public int PathLength { get; set; }

	private float startTime;
	private float speed;
	private bool done;

	public PathMover( int pathLength )
	{
		Path = new Vector3[pathLength];
		PathLength = pathLength;
	}

	public bool IsDone
	{
		get { return done; }
	}

	public void StartMoving( float time, float speed )
	{
		startTime = time;
		this.speed = speed;
		done = false;
	}

	public Vector3 GetPosition( float time, Vector3 current )
	{
		int count = Mathf.Min( PathLength, Path.Length );
		if( count == 0 )
		{
			done = true;
			return current;
		}

		float distance = Mathf.Max( 0f, ( time - startTime ) * speed );
		for( int i = 1; i < count; i++ )
		{
			float segment = Vector3.Distance( Path[i - 1], Path[i] );
			if( distance < segment )
			{
				return Vector3.Lerp( Path[i - 1], Path[i], distance / segment );
			}
			distance -= segment;
		}

		done = true;
		return Path[count - 1];
	}
}
