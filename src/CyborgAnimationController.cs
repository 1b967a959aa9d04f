/*
 * Animates a gun-carrying enemy from movement and combat messages. Update eases the run clip's
 * weight toward a target set by the movement handlers and scales its speed to the NavMeshAgent's
 * velocity. A ranged attack halts running and blends in an arm-only gun pose on layer 3, which
 * stays on its last frame. SetRangedWeapon must be called for the weapon's loopEffects flag to
 * decide whether that pose plays.
 */
using UnityEngine;

public class CyborgAnimationController : CharacterAnimationController {
	
	public Animation animation;
	public CharacterController character;
	
	
	public Transform gunArmBone;
	
	public float turningSpeed = 90f;
	public float attackAnimationSpeedModifier = 1f;
	
	private float targetMovementWeight;
	
	private NavMeshAgent navMeshAgent;
	
	public float runSpeedFactor = 5f;	
	private AutoFire autoFire;
	
	void Awake() {
		
		navMeshAgent = GetComponent<NavMeshAgent>();
	}

	void Start() {
		
		Stats playerStats = Player.Instance.Stats;
		playerStats.OnDied += HandlePlayerStatsOnDied;
		
		animation["idle"].layer = 0;
		animation["idle"].wrapMode = WrapMode.Loop;
	
		animation["idle"].normalizedTime = Random.value;
	
		animation["death"].layer = 2;
		animation["death"].wrapMode = WrapMode.ClampForever;
		
		
		animation["run"].layer = 1;
		animation["run"].wrapMode = WrapMode.Loop;
		
		
		animation["gun-start"].layer = 3;
		animation["gun-start"].wrapMode = WrapMode.ClampForever;
		// Only the gun arm bone and its children take this clip, so the rest of the body keeps its
		// own pose.
		animation["gun-start"].AddMixingTransform(gunArmBone);
		
		
		animation.Play("idle");
	}
	
	void OnDestroy() {
		
		if(Player.Instance) Player.Instance.Stats.OnDied -= HandlePlayerStatsOnDied;
	}
	
	void Update() {
		
		animation.Blend("run", targetMovementWeight, 0.5f);
		
		float speed = navMeshAgent.velocity.magnitude;
		animation["run"].speed = speed / runSpeedFactor;
	}
	
	void HandlePlayerStatsOnDied(Stats stats) {
		
		OnStopWalking();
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
		
		targetMovementWeight = 0f;
		animation.Stop("run");
	}
	
	void OnChaseObject(Transform objectTransform) {
		
		OnWalkForward(objectTransform);
	}
	
	public void SetRangedWeapon(AutoFire autoFire) {
		
		this.autoFire = autoFire;
	}
	
	void OnAttack(Enemy.AttackType attackType) {
		
		targetMovementWeight = 0;
		
		animation.Stop("run");
		
		switch(attackType) {
			
			case Enemy.AttackType.Ranged:
				
				// With no weapon set, the pose always plays.
				if(autoFire == null || autoFire.loopEffects) {
					
					animation["gun-start"].normalizedTime = 0;
					animation.Blend("gun-start", 1f, 0.25f);
				}
				break;
		}
	}
	
	void OnKilled() {
		
		animation.Stop("idle");
		animation.Play("death");
	}
}
