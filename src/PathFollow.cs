/*
 * Moves the object back and forth along Path at MoveSpeed. PathMover supplies each frame's
 * position; when it reports done, its path is reversed and movement restarts from the current
 * time.
 */
using UnityEngine;
using System.Linq;

public class PathFollow : MonoBehaviour 
{
	private PathMover 		mover;
	public float 			MoveSpeed		= 1.0f;
	public Vector3[] 		Path			= new Vector3[]{};
	
	private Vector3[] 		reversePath		= new Vector3[]{};
	
	void Start()
	{
		mover = new PathMover(0);
		mover.Path = Path;
		mover.PathLength = Path.Length;
		
		mover.StartMoving(Time.time, MoveSpeed);
		
			
		reversePath = new Vector3[Path.Length];
		int a = 0;
		for(int i = Path.Length - 1 ; i >= 0; i--){
			reversePath[a++] = Path[i];
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = mover.GetPosition(Time.time, transform.position);
		if(mover.IsDone)
		{
			mover.Path = mover.Path.Reverse().ToArray();
			mover.StartMoving(Time.time, MoveSpeed);
		}
	}
}
