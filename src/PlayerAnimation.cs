/*
 * Plays the player's walk cycle: every frame it measures how he moved, in his own frame, and cross-fades to the
 * move animation whose velocity comes closest (marked currentBest), or to idle while he stands. HorizontalAngle
 * gives a direction's angle about the vertical axis in degrees: 0 ahead, 90 right.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
	public MoveAnimation[]	moveAnimations;
	public AnimationClip	idle;
	public float			minWalkSpeed	= 0.2f;
	public float			fadeLength		= 0.3f;

	private Transform		me;
	private Vector3			lastPosition;
	private AnimationClip	playing;

	void Start()
	{
		me = transform;
		lastPosition = me.position;
		foreach (MoveAnimation moveAnimation in moveAnimations)
		{
			moveAnimation.Init();
		}
	}

	void LateUpdate()
	{
		if (Time.deltaTime <= 0f)
		{
			return;
		}

		Vector3 velocity = me.InverseTransformDirection((me.position - lastPosition) / Time.deltaTime);
		lastPosition = me.position;
		velocity.y = 0f;

		MoveAnimation best = null;
		if (velocity.magnitude >= minWalkSpeed)
		{
			float bestDistance = float.MaxValue;
			foreach (MoveAnimation moveAnimation in moveAnimations)
			{
				float distance = (moveAnimation.velocity - velocity).magnitude;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = moveAnimation;
				}
			}
		}

		foreach (MoveAnimation moveAnimation in moveAnimations)
		{
			moveAnimation.currentBest = (moveAnimation == best);
		}

		AnimationClip clip = (best != null) ? best.clip : idle;
		if (clip != playing && clip != null && animation != null)
		{
			playing = clip;
			animation.CrossFade(clip.name, fadeLength);
		}
	}

	public static float HorizontalAngle(Vector3 direction)
	{
		return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
	}
}
