/*
 * Animates an enemy with both melee and ranged attacks. It eases a looping walk clip toward a
 * target weight set by movement messages and scales the clip's speed to the NavMeshAgent's
 * velocity. The attack and both fire clips share layer 3, above walking and death, so they win
 * while playing. Walking, the player's death and this enemy's death all stop the fire clips first,
 * so those clips stop covering the other animations. Whether a ranged attack loops fire or plays
 * fire-once depends on the weapon given by SetRangedWeapon.
 */
using UnityEngine;

public class MutantAnimationController : CharacterAnimationController {
	
	public Animation animation;
	public CharacterController character;
	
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
		
		
		animation["walk"].layer = 1;
		animation["walk"].wrapMode = WrapMode.Loop;
		
		animation["attack"].layer = 3;
		animation["attack"].wrapMode = WrapMode.Once;
		
		animation["fire"].layer = 3;
		animation["fire"].wrapMode = WrapMode.Loop;
		
		animation["fire-once"].layer = 3;
		// ClampForever holds the last frame after one pass, unlike the looping fire clip.
		animation["fire-once"].wrapMode = WrapMode.ClampForever;
		
		animation["attack"].speed = attackAnimationSpeedModifier;
		animation.Play("idle");
	}
	
	
	void Update() {
		
		animation.Blend("walk", targetMovementWeight, 0.5f);
		
		float speed = navMeshAgent.velocity.magnitude;
		animation["walk"].speed = speed / runSpeedFactor;
		
		// Keeps the layer 1 clips in step when more than one is playing.
		animation.SyncLayer(1);
	}
	
	void HandlePlayerStatsOnDied(Stats stats) {
		
		animation.Stop("fire-once");
		animation.Stop("fire");
		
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
		
		animation.Stop("fire");
		animation.Stop("fire-once");
		targetMovementWeight = 1;
	}
	
	void OnStopWalking() {
		
		targetMovementWeight = 0;
	}
	
	void OnChaseObject(Transform objectTransform) {
		
		OnWalkForward(objectTransform);
	}
	
	public void SetRangedWeapon(AutoFire autoFire) {
		
		this.autoFire = autoFire;
	}
	
	void OnAttack(Enemy.AttackType attackType) {
		
		switch(attackType) {
		
			// Both melee outcomes look the same; the swing restarts from its first frame each
			// time.
			case Enemy.AttackType.MeleePerfect:
			case Enemy.AttackType.MeleeSwingAndMiss:
				
				animation["attack"].normalizedTime = 0;
				animation.Blend("attack", 1f, 0.2f);
				break;
			case Enemy.AttackType.Ranged:
				
				if(autoFire == null || autoFire.loopEffects) {
					
					animation["fire"].normalizedTime = 0;
					animation.Blend("fire", 1, 0.2f);
				}
				else {
					
					animation["fire-once"].normalizedTime = 1f;
					animation.Stop("fire-once");
					animation.Blend("fire-once", 1f, 0.2f);
				}
				break;
		}
	}
	
	void OnKilled() {
		
		animation.Stop("fire-once");
		animation.Stop("fire");
		animation.Play("death");
	}
}
