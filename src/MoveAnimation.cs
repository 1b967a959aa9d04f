/*
 * Pairs an animation clip with a movement velocity. `Init` flattens the velocity onto the
 * horizontal plane and caches its length and heading: velocity (3, 2, 4) becomes (3, 0, 4) with
 * speed 5.
 */
using UnityEngine;

[System.Serializable]
public class MoveAnimation
{
	public AnimationClip	clip;
	public Vector3			velocity;

	[HideInInspector]
	public float			speed;
	[HideInInspector]
	public float			angle;
	
	float					weight;
	public bool				currentBest;
	
	public void Init ()
	{
		velocity.y	= 0.0F;
		speed		= velocity.magnitude;			
		angle		= PlayerAnimation.HorizontalAngle(velocity);
	}
}
