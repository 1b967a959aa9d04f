/*
 * Drives an enemy's legacy Animation clips from messages sent by its movement and combat logic.
 * Start puts each clip on a layer, so death (2) and attack (3) override walking and stretching
 * (1), which override looping idle (0). Movement messages only set a target weight, and Update
 * blends the walk clip toward it while scaling its playback to the NavMeshAgent's speed. A
 * self-rescheduling Invoke occasionally plays a one-shot stretch until the first attack cancels
 * it.
 */
using UnityEngine;

public class AlienAnimationController : CharacterAnimationController {
	
	public Animation animation;
	public CharacterController character;
	
	public float turningSpeed = 90f;
	public float attackAnimationSpeedModifier = 1f;
	
	private float targetMovementWeight;
	
	private NavMeshAgent navMeshAgent;
	
	public float runSpeedFactor = 5f;	
	
	public float stretchCheckTime = 5f;
	public float stretchChance = 0.2f;
	
	void Awake() {
		
		navMeshAgent = GetComponent<NavMeshAgent>();
	}

	void Start() {
		
		Stats playerStats = Player.Instance.Stats;
		playerStats.OnDied += HandlePlayerStatsOnDied;
		
		animation["idle"].layer = 0;
		animation["idle"].wrapMode = WrapMode.Loop;
		
		animation["idle-stretch"].layer = 1;
		animation["idle-stretch"].wrapMode = WrapMode.Once;
	
		// A random start point keeps several aliens from idling in step.
		animation["idle"].normalizedTime = Random.value;
	
		animation["death"].layer = 2;
		animation["death"].wrapMode = WrapMode.ClampForever;
		
		
		animation["walk"].layer = 1;
		animation["walk"].wrapMode = WrapMode.Loop;
		
		animation["attack"].layer = 3;
		animation["attack"].wrapMode = WrapMode.Once;
		animation["attack"].speed = attackAnimationSpeedModifier;
		
		animation.Play("idle");
		
		// With the default of 5, each check falls 4 to 6 seconds apart.
		Invoke("Stretch", Random.Range(stretchCheckTime - 1f, stretchCheckTime + 1f));
	}
	
	void OnDestroy() {
		
		if(Player.Instance) Player.Instance.Stats.OnDied -= HandlePlayerStatsOnDied;
	}
	
	
	void HandlePlayerStatsOnDied(Stats stats) {
		
		OnStopWalking();
	}
	
	
	void Stretch() {
		
		if(Random.value < stretchChance) {
			
			animation.Play("idle-stretch");
		}
		
		Invoke("Stretch", Random.Range(stretchCheckTime - 1f, stretchCheckTime + 1f));
	}
	
	void Update() {
		
		animation.Blend("walk", targetMovementWeight, 0.5f);
		
		float speed = navMeshAgent.velocity.magnitude;
		// At 2.5 units per second and a runSpeedFactor of 5 the walk plays at half speed; standing
		// still gives 0.
		animation["walk"].speed = speed / runSpeedFactor;
		
		animation.SyncLayer(1);
	}
	
	void OnGoToWaypoint(Waypoint waypoint) {
		
		OnWalkForward(waypoint.transform);
	}
	
	void OnPausedAtWaypoint() {
		
		OnStopWalking();
	}
	
	void OnStopFollowingWaypoints() {
		
		OnStopWalking();
	}
	
	void OnWalkForward(Transform toWhere) {
		
		targetMovementWeight = 1;
	}
	
	void OnStopWalking() {
		
		targetMovementWeight = 0;
	}
	
	void OnChaseObject(Transform objectTransform) {
		
		OnWalkForward(objectTransform);
	}
	
	void OnAttack(Enemy.AttackType attackType) {
		
		CancelInvoke("Stretch");
			
		animation["attack"].normalizedTime = 0;
		animation.CrossFade("attack", 0.2f);
	}
	
	void OnKilled() {
		
		animation.Play("death");
	}
}
