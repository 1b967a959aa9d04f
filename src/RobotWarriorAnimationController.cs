/*
 * Drives the robot enemy's animation and sound from messages its behaviour sends it. Walking sets
 * a target weight that Update blends the walk clip toward, and the walk speed follows the
 * navigation speed. Attacking cross-fades the looping shoot clip, and death plays the destroyed
 * clip and spawns staggered explosions. LateUpdate turns the body bone toward the player from the
 * rotation it stored the frame before, so the turn stays smooth even though the animation sets the
 * bone again each frame. Two step coroutines run while isWalking is true and end by themselves
 * once it is cleared.
 */
using System.Collections;
using UnityEngine;

public class RobotWarriorAnimationController : CharacterAnimationController
{
	public new Animation animation;
	public CharacterController character;
	public Transform bodyBone;
	public AudioSource rightStepAudio;
	public AudioSource leftStepAudio;
	public float rightStepLoopTime = 1;
	public float leftStepLoopTime = 1;
	public float stepCameraShakeDelay;
	public float stepCameraShakeMagnitude = 0.5f;
	public AudioSource rotateAudio;
	public float rotatePitchMin;
	public float rotatePitchMax = 1;
	public GameObject destructionPrefab;
	public Transform[] destructionOrigins;
	public float[] destructionDelays;

	private Transform player;
	public float turningSpeed = 90;
	private float targetMovementWeight;
	private NavMeshAgent navMeshAgent;
	public float attackAnimationSpeedModifier = 1;
	public float runSpeedFactor = 5;
	private Quaternion previousBodyBoneRotation;
	public float smoothLookAtDamping = 6;
	private bool isAttacking;
	private bool isWalking;
	private bool isAlive;
	/// <summary>
	/// Dot product of the bone's forward and the player offset from the last LateUpdate; its change
	/// from frame to frame sets the pitch of the rotate sound.
	/// </summary>
	private float previousDotProduct = 0;

	private void Awake()
	{
		isAlive = true;
		navMeshAgent = GetComponent<NavMeshAgent>();
		previousBodyBoneRotation = bodyBone.rotation;
	}

	private void Start()
	{
		// Layers decide which clip wins: shoot (3) over destroyed (2) over walk (1). Shoot is
		// limited to the body bone below, so the legs keep walking under it.
		animation[ "destroyed" ].layer = 2;
		animation[ "destroyed" ].wrapMode = WrapMode.ClampForever;

		animation[ "walk" ].layer = 1;
		animation[ "walk" ].wrapMode = WrapMode.Loop;

		animation[ "shoot" ].layer = 3;
		animation[ "shoot" ].wrapMode = WrapMode.Loop;

		animation[ "shootprepare" ].layer = 3;
		animation[ "shootprepare" ].wrapMode = WrapMode.Once;

		animation[ "shootfinish" ].layer = 3;
		animation[ "shootfinish" ].wrapMode = WrapMode.Once;

		animation[ "shoot" ].AddMixingTransform( bodyBone );
		animation[ "shoot" ].speed = attackAnimationSpeedModifier;
		// Subscribes to the player's death so that a running attack is ended.
		player = Player.Instance.transform;
		if( player != null )
		{
			Stats stats = player.GetComponent<Stats>();
			stats.OnDied += HandlePlayerStatsOnDied;
		}
	}

	private void OnDestroy()
	{
		if( player )
			player.GetComponent<Stats>().OnDied -= HandlePlayerStatsOnDied;
	}

	private void Update()
	{
		// Moves the walk weight toward 0 or 1 over half a second. With runSpeedFactor 5, an agent
		// speed of 5 plays the clip at normal rate and 2.5 plays it at half rate.
		animation.Blend( "walk", targetMovementWeight, 0.5f );

		float velocity = navMeshAgent.velocity.magnitude;
		animation[ "walk" ].speed = velocity / runSpeedFactor;
	}

	private void OnGoToWaypoint( Waypoint waypoint )
	{
		OnWalkForward( waypoint.transform );
	}

	private void OnPausedAtWaypoint()
	{
		OnStopWalking();
	}

	private void OnStopFollowingWaypoints()
	{
		OnStopWalking();
	}

	private void OnWalkForward( Transform toWhere )
	{
		animation.Stop( "shoot" );
		if( isAttacking )
			isAttacking = false;

		targetMovementWeight = 1;

		// The guard keeps a single pair of step coroutines running; starting a second pair while
		// walking would double the footsteps. A pair from an earlier walk may still be waiting, so
		// it is stopped first.
		if( isWalking == false )
		{
			isWalking = true;
			StopCoroutine( "PlayRightStepAudio" );
			StopCoroutine( "PlayLeftStepAudio" );
			StartCoroutine( "PlayRightStepAudio" );
			StartCoroutine( "PlayLeftStepAudio" );
		}
	}

	private void OnStopWalking()
	{
		targetMovementWeight = 0;
		isWalking = false;
	}

	private void OnChaseObject( Transform objectTransform )
	{
		OnWalkForward( objectTransform );
	}

	private void OnAttack( Enemy.AttackType attackType )
	{
		targetMovementWeight = 0;

		// The rotate sound starts only on the first attack, so repeated OnAttack messages don't
		// restart it.
		if( isAttacking == false && rotateAudio != null )
		{
			rotateAudio.Play();
		}
		isAttacking = true;
		animation.CrossFade( "shoot", 0.4f );
	}

	private void OnReturnFromKite()
	{
		isAttacking = false;
		if( rotateAudio != null )
			rotateAudio.Stop();
		animation.Stop( "shoot" );
	}

	private void OnKilled()
	{
		targetMovementWeight = 0;
		animation.Stop( "shoot" );
		isAttacking = false;
		isWalking = false;
		if( rotateAudio != null )
			rotateAudio.Stop();
		animation.Play( "destroyed" );
		StartCoroutine( BlowUp() );
		isAlive = false;
	}

	private IEnumerator BlowUp()
	{
		// destructionDelays needs at least as many entries as destructionOrigins. Each delay
		// counts from the previous explosion, so delays 0.2 and 0.5 fire at 0.2 s and 0.7 s.
		for( int i = 0; i < destructionOrigins.Length; i++ )
		{
			yield return new WaitForSeconds( destructionDelays[ i ] );
			Instantiate( destructionPrefab, destructionOrigins[ i ].position + Vector3.up * 0.1f, destructionOrigins[ i ].rotation );
			Camera.main.SendMessage( "ShakeNow" );
		}
	}

	private void LateUpdate()
	{
		if( player )
		{
			if( isAlive )
			{
				Quaternion targetRotation = Quaternion.LookRotation( player.position - bodyBone.position );
				// Slerps from the stored rotation rather than bodyBone.rotation, which the
				// animation overwrites. With damping 6 at 60 fps, about a tenth of the remaining
				// angle is closed per frame.
				bodyBone.rotation = Quaternion.Slerp( previousBodyBoneRotation, targetRotation, Time.deltaTime * smoothLookAtDamping );
				previousBodyBoneRotation = bodyBone.rotation;

				Vector3 newDirection = player.position - bodyBone.position;
				float dot = Vector3.Dot( bodyBone.forward, newDirection );
				// A change of 0.05 or more in the dot product between frames gives full pitch (20
				// × 0.05 = 1); no change gives rotatePitchMin.
				float diff = Mathf.Abs( dot - previousDotProduct );
				previousDotProduct = dot;
				if( rotateAudio != null )
					rotateAudio.pitch = Mathf.Lerp( rotatePitchMin, rotatePitchMax, Mathf.Clamp01( 20 * diff ) );
			}
			else
				bodyBone.rotation = previousBodyBoneRotation;
		}
	}

	private void HandlePlayerStatsOnDied( Stats stats )
	{
		// Only an ongoing attack is stopped; a robot that is only walking keeps walking.
		if( isAttacking )
		{
			targetMovementWeight = 0;
			animation.Stop( "shoot" );
			isAttacking = false;
			isWalking = false;
		}
	}

	private IEnumerator PlayRightStepAudio()
	{
		// Waits before each right step and checks isWalking again after the wait, so stopping
		// during the wait plays no step. Left steps play at once, which offsets the two feet.
		while( isWalking == true )
		{
			yield return new WaitForSeconds( rightStepLoopTime );
			if( isWalking )
			{
				rightStepAudio.Play();
				yield return new WaitForSeconds( stepCameraShakeDelay );
				Camera.main.SendMessage( "ShakeNowScaled", stepCameraShakeMagnitude );
			}
		}
	}

	private IEnumerator PlayLeftStepAudio()
	{
		while( isWalking == true )
		{
			leftStepAudio.Play();
			yield return new WaitForSeconds( stepCameraShakeDelay );
			Camera.main.SendMessage( "ShakeNowScaled", stepCameraShakeMagnitude );
			yield return new WaitForSeconds( leftStepLoopTime );
		}
	}
}
