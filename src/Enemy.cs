/*
 * Runs an enemy's AI as a Unity component. It polls for the player, then runs an engagement
 * coroutine that chases and picks melee or ranged attacks. When kited or cancelled, the enemy
 * walks home shielded and regenerating. Awake caches components, subscribes to the player's death
 * and to each AlarmController, and fixes the bounce-back point; Start launches sensing. Sensing,
 * alarms and being shot all lead to PlayerDetected, which starts EngagePlayer, and its exit hands
 * off to MoveAwayFromPlayer or ReturnFromKite. Apart from StopAllCoroutines on death, the
 * coroutines end each other only through shared flags such as isEngagingPlayer, cancelEngage and
 * forceStopEngage.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(HealthBar))]
[RequireComponent(typeof(Stats))]
[RequireComponent(typeof(NavMeshAgent))]
public class Enemy : MonoBehaviour
{
	/// <summary>
	/// Raised from Killed with the dying enemy; being static, one subscription hears every enemy.
	/// </summary>
	public static event EnemyHandler OnEnemyKilled;

	public enum AttackType
	{
		MeleePerfect,
		MeleeSwingAndMiss,
		Ranged,
		Mixed
	}

	public enum EnemyClass
    {
        Zombie
    }

	/// <summary>
	/// MeleePerfect lands weaponless hits without re-checking range, MeleeSwingAndMiss re-checks
	/// range after the swing, and Ranged or Mixed make EngagePlayer fire weapons, with Mixed
	/// switching to melee when the player is within meleeAttackDistance.
	/// </summary>
	public AttackType attackType = AttackType.MeleePerfect;

	public int level = 1;
	public int baseXP = 10;

    /// <summary>
    /// NonSerialized keeps these tuning values out of inspector and scene data, so the initializers
    /// here are used unless code assigns them.
    /// </summary>
    [NonSerialized]
	public float attackSphereRadius = 2.0f;

    [NonSerialized]
	public float meleeDamage = 1.0f;
    [NonSerialized]
	public float chaseSpeed = 0.5f;
    [NonSerialized]
	public float walkSpeed = 0.25f;
    [NonSerialized]
	public bool canSensePlayer = true;
    [NonSerialized]
	public bool superHearing = true;
    /// <summary>
    /// Full cone angle in degrees; Awake halves it in place, so 120 becomes the 60-degree
    /// half-angle that CanSee tests against.
    /// </summary>
    [NonSerialized]
	public float fieldOfView = 120.0f;
    [NonSerialized]
	public float sightDistance = 5.0f;
    [NonSerialized]
	public bool bounceBackWhenKited = true;
    [NonSerialized]
	public bool invincibleWhenBouncingBack = true;
    [NonSerialized]
	public bool regenWhenBouncingBack = true;
    [NonSerialized]
	public float kiteDistance = 20.0f;
    [NonSerialized]
	public float healthRegenSpeedWhenBouncingBack = 0.05f;
	/// <summary>
	/// EngagePlayer waits this long after marking itself engaging, before waypoint following is
	/// switched off.
	/// </summary>
	public float delayBeforeFullyEngage = 0.0f;
    [NonSerialized]
	public bool remainInRoom = true;
    [NonSerialized]
	public bool bounceBackIfPlayerLeavesRoom = true;
    [NonSerialized]
	public float updateDelay = 1.0f;
    [NonSerialized]
    public float meleeAttackDelay = 2.0f;
    [NonSerialized]
    public float meleeAttackDuration = 2.0f;
    [NonSerialized]
	public float meleeAttackDistance = 1.0f;
    [NonSerialized]
	public float meleeAccuracy = 1.0f;
    [NonSerialized]
	public float meleeProximityDistance = 3.5f;
    [NonSerialized]
	public float rangedAttackDistance = 8.0f;
    [NonSerialized]
	public float rangedAccuracy = 1.0f;
    [NonSerialized]
    public float rangeMoveToFactor = 0.5f;
    [NonSerialized]
	public float rangedMinimumDistance = 1.0f;
	/// <summary>
	/// Nulls in both lists are skipped. Awakened enemies only get sensing switched on, while
	/// alerted ones engage at once through PlayerDetected.
	/// </summary>
	public Enemy[] enemiesToAwakenWhenSensed;
	public Enemy[] enemiesToAlertWhenAttacked;
	/// <summary>
	/// Only used when remainInRoom is off; Awake clears it otherwise.
	/// </summary>
	public Transform bounceBackReference;
    [NonSerialized]
	public float deathDuration = 2.0f;
    [NonSerialized]
	public float healthBarDecayTimer = 5.0f;
    [NonSerialized]
	public float smoothLookAtDamping = 6.0f;

	private Vector3 startingPosition;
	private Vector3 bounceBackPosition;
	/// <summary>
	/// Regen speed saved before bounce-back changes it, and restored by ResetKitingProtection.
	/// </summary>
	private float originalRegenSpeed;
	public MeleeWeapon meleeWeapon;
	public AutoFire[] rangedWeapons;
	public bool isRobotWarrior = false;
	public AutoFireMultiMuzzle[] robotWarriorGuns;
	public int defaultRangedWeapon = 0;
	private int currentRangedWeapon;
	public FogOfWarRevealer fogOfWarRevealer;
	public Transform facePlayerTransformReference;

	private bool isAlert = false;
	private bool isMoving = false;
	private bool isPatrolling = false;
	private bool isEngagingPlayer = false;
	private bool isInterrupted = false;
	private bool isAbleToAttack = false;
	private bool isAttacking = false;
	private bool drawGUI = false;
	private bool cancelEngage = false;
	/// <summary>
	/// Built once in Awake from the delay fields, so later changes to those fields don't affect the
	/// waits.
	/// </summary>
	private YieldInstruction updateYield, attackYield, attackDurationYield;

	// cached
	private NavMeshAgent navMeshAgent;
	private EnemyClass enemyClass;
	private HealthBar healthBar;
	private GameObject playerGO;
	private Player player;
	private Stats stats;
	private Transform me;
    private WaypointFollower waypointFollower;
    private Stats playerStats;
    private Room room;
    private int canSeeSphereCastMask;
	/// <summary>
	/// Ends the engagement loop without the walk home; cleared when that loop exits.
	/// </summary>
	private bool forceStopEngage;

	public delegate void EnemyHandler(Enemy enemy);
	public event EnemyHandler OnPlayerDetected;
	
	protected virtual void Awake ()
	{
		gameObject.tag = "Enemy";

        // Layers the attack sphere cast must see through; CanAttackPlayer inverts this mask so
        // these four layers are ignored.
        canSeeSphereCastMask = 1 << LayerMask.NameToLayer("Enemy");
        canSeeSphereCastMask |= 1 << LayerMask.NameToLayer("Ignore Raycast");
        canSeeSphereCastMask |= 1 << LayerMask.NameToLayer("PlayerCollision");
        canSeeSphereCastMask |= 1 << LayerMask.NameToLayer("EnemyCollision");

        fieldOfView /= 2.0f;

		if (facePlayerTransformReference == null)
		{
			facePlayerTransformReference = transform;
		}

		currentRangedWeapon = defaultRangedWeapon;

		// Only the selected weapon's parent stays active; defaultRangedWeapon must be a valid
		// index into rangedWeapons.
		if (rangedWeapons.Length > 0)
		{
			foreach (AutoFire af in rangedWeapons)
			{
				af.transform.parent.gameObject.SetActive(false);
			}

			rangedWeapons[currentRangedWeapon].transform.parent.gameObject.SetActive(true);
		}

		updateYield = new WaitForSeconds (updateDelay);
		attackDurationYield = new WaitForSeconds (meleeAttackDuration);
		// attackYield pads each attack cycle out to meleeAttackDelay. With delay 3 and duration 2,
		// the loop waits 2 s during the swing, then 1 s more. With the defaults 2 and 2 the
		// difference is 0, attackYield is null and the coroutine resumes next frame.
		float d = meleeAttackDelay - meleeAttackDuration;
		
		if (d > 0)
		{
			attackYield = new WaitForSeconds (d);
		}
		else
		{
			attackYield = null;
		}

		navMeshAgent = GetComponent<NavMeshAgent>();
		healthBar = GetComponent<HealthBar>();
		stats = GetComponent<Stats>();
		// Enemy armor is zeroed whatever the Stats component was set to.
		stats.armor = 0f;
		stats.maxArmor = 0f;
		originalRegenSpeed = stats.healthRegenerateSpeed;
        waypointFollower = GetComponent<WaypointFollower>();

        // Patrolling enemies walk at walkSpeed until EngagePlayer switches to chaseSpeed.
        if (waypointFollower != null)
        {
            navMeshAgent.speed = walkSpeed;
        }
        else
        {
            navMeshAgent.speed = chaseSpeed;
        }

        playerGO = Player.instanceGO;

        if (playerGO != null)
        {
            playerStats = playerGO.GetComponent<Stats>();
            // Removed in OnDestroy; delegate removal matches by target and method, so the new
            // delegate there detaches this one.
            playerStats.OnDied += new Stats.StatsHandler(OnPlayerDied);
            player = Player.Instance;
        }

        me = transform;
        RoomObject myRoomObject = GetComponent<RoomObject>();

        if (myRoomObject != null)
        {
            room = myRoomObject.room;
        }

        // Without a room the room options can't apply, so they are forced off and bounce-back
        // falls back to the reference or the starting position.
        if (room == null)
        {
            bounceBackIfPlayerLeavesRoom = false;
            remainInRoom = false;
        }

		startingPosition = me.position;

		if (remainInRoom && room != null)
		{
			bounceBackPosition = room.Center;
			bounceBackReference = null;
		}
		else
		{
			if (bounceBackReference == null)
			{
				bounceBackPosition = startingPosition;
			}
			else
			{
				bounceBackPosition = bounceBackReference.position;
			}
		}

		// Only AlarmControllers present when Awake runs are subscribed.
		foreach (AlarmController alarm in FindObjectsOfType(typeof(AlarmController)))
		{
			alarm.HandleNotifyEnemies += HandleHandleNotifyEnemies;
		}
	}

	void Start ()
	{
		if (canSensePlayer && !isEngagingPlayer)
		{
            // A random start delay of 0 to 2 s staggers polling across enemies.
            StartCoroutine(SenseSurroundings(UnityEngine.Random.Range(0f, 2f)));
		}

		if (rangedWeapons.Length > 0)
		{
			// Tells other components on this object which ranged weapon is active.
			SendMessage("SetRangedWeapon", rangedWeapons[currentRangedWeapon]);
		}
	}

	void OnDestroy ()
	{
		if (playerStats != null)
		{
			playerStats.OnDied -= new Stats.StatsHandler(OnPlayerDied);
		}

		foreach (AlarmController alarm in FindObjectsOfType(typeof(AlarmController)))
		{
			alarm.HandleNotifyEnemies -= HandleHandleNotifyEnemies;
		}
	}

	void LateUpdate ()
	{
		if (isEngagingPlayer && stats.IsAlive && !isRobotWarrior)
		{
            // Turns toward the player around the vertical axis only: pitch and roll are zeroed,
            // and slerping by deltaTime times damping makes the turn gradual and frame-rate
            // scaled. Robot warriors skip this.
            var rotation = Quaternion.LookRotation(playerGO.transform.position - facePlayerTransformReference.position);
            var euler = rotation.eulerAngles;
            euler.x = euler.z = 0;
            rotation = Quaternion.Euler(euler);

			facePlayerTransformReference.rotation = Quaternion.Slerp(facePlayerTransformReference.rotation, rotation, Time.deltaTime * smoothLookAtDamping);
		}
	}

	public int XP
	{
		get
		{
			if (player == null)
			{
				player = Player.Instance;
			}

			// XP is capped by the player's level: level 5 with baseXP 10 gives a level-3 player 30
			// and a level-7 player 50.
			return Mathf.Min(level, player.Level) * baseXP;
		}
	}

    /// <summary>
    /// These setters keep the equipped melee weapon in sync; assigning the fields directly skips
    /// that.
    /// </summary>
    public float MeleeDamage
    {
        get
        {
            return meleeDamage;
        }
        set
        {
            meleeDamage = value;

            if (meleeWeapon != null)
            {
                meleeWeapon.damage = value;
            }
        }
    }

    public float MeleeAccuracy
    {
        get
        {
            return meleeAccuracy;
        }
        set
        {
            meleeAccuracy = value;

            if (meleeWeapon != null)
            {
                meleeWeapon.accuracy = value;
            }
        }
    }

    void OnPlayerDied(Stats stats)
    {
        healthBar.enabled = false;
    }

	bool CanSensePlayer
    {
        set
        {
            canSensePlayer = value;

            // Switching sensing on restarts polling at once, unless the object is inactive or
            // already engaging.
            if (gameObject.activeSelf && canSensePlayer && !isEngagingPlayer)
            {
                StartCoroutine(SenseSurroundings(0f));
            }
        }

        get
        {
            return canSensePlayer;
        }
    }

	bool CanSee (Transform transformOfInterest) // line of sight
	{
		// With superHearing on, the cone test is skipped and the player counts as seen from any
		// direction.
		if (superHearing)
		{
			return true;
		}

		Vector3 toTarget = transformOfInterest.position - transform.position;

		// The dot of forward with the unit direction is the cosine of the angle to the target;
		// with the halved 60-degree value, the target passes when that cosine is at least 0.5.
		return (Vector3.Dot (transform.forward, toTarget.normalized) >= Mathf.Cos (Mathf.Deg2Rad * fieldOfView)) ? true : false;
	}

	void HandleHandleNotifyEnemies (AlarmController.AlertLevel alertLevel)
	{
		PlayerDetected();
	}

	public virtual void ShotByPlayer ()
	{
		PlayerDetected();
	}

	public virtual void PlayerDetected ()
	{
		// isEngagingPlayer is set before linked enemies are alerted, so when two enemies list each
		// other the second call stops at this guard instead of recursing.
		if (gameObject.activeSelf && !isEngagingPlayer)
		{
			if (OnPlayerDetected != null)
			{
				OnPlayerDetected (this);
			}

			isEngagingPlayer = true;

			foreach (Enemy otherEnemy in enemiesToAwakenWhenSensed)
			{
				if (otherEnemy != null)
				{
					otherEnemy.CanSensePlayer = true;
				}
			}

			foreach (Enemy otherEnemyAlert in enemiesToAlertWhenAttacked)
			{
				if (otherEnemyAlert != null && !otherEnemyAlert.isEngagingPlayer)
				{
					otherEnemyAlert.PlayerDetected();
				}
			}

			StartCoroutine (EngagePlayer (playerGO.transform, true));
		}
	}

	protected virtual void Killed ()
	{
        RoomObject myRoomObject = GetComponent<RoomObject>();

        if (myRoomObject != null && myRoomObject.room != null)
        {
            myRoomObject.room.RoomObjectDestroyed(myRoomObject);
            myRoomObject.destroyedMessageAlreadySent = true;
        }

        MissionController mc = MissionController.Instance;

        if (mc != null)
        {
            // Points equal max health truncated to an int, e.g. 25.7 gives 25.
            mc.Points += (int)stats.maxHealth;
            mc.Kills++;
        }

        // Colliders go off at once, so the body stops colliding during deathDuration.
        collider.enabled = false;

		if (meleeWeapon != null)
		{
			meleeWeapon.collider.enabled = false;
		}
		
		if (OnEnemyKilled != null)
		{
			OnEnemyKilled (this);
		}
		
		// Both lists only get sensing switched on here, not an immediate engage.
		foreach (Enemy otherEnemy in enemiesToAlertWhenAttacked)
		{
			if (otherEnemy != null)
			{
				otherEnemy.CanSensePlayer = true;
			}
		}

		foreach (Enemy otherEnemy in enemiesToAwakenWhenSensed)
		{
			if (otherEnemy != null)
			{
				otherEnemy.CanSensePlayer = true;
			}
		}
		
		if ((attackType == AttackType.Ranged || attackType == AttackType.Mixed) && rangedWeapons.Length > 0)
		{
			rangedWeapons[currentRangedWeapon].OnStopFire ();
		}
		else if (isRobotWarrior)
		{
			foreach (AutoFireMultiMuzzle gun in robotWarriorGuns)
			{
				gun.OnStopFire ();
			}
		}

		// Stops sensing and engagement so nothing moves or attacks during the death delay.
		StopAllCoroutines ();
		SendMessage ("OnKilled", SendMessageOptions.DontRequireReceiver);

		// The object stays active for deathDuration seconds before Deactivate switches it off.
		Invoke ("Deactivate", deathDuration);
	}

	void Deactivate ()
	{
		enabled = false;
		gameObject.SetActive (false);
	}
	
	protected bool CanAttackPlayer (float distance)
	{
		// Robot warriors use straight-line distance only.
		if (isRobotWarrior)
		{
			return (Vector3.Distance (me.position, playerGO.transform.position) < distance) ? true : false;
		}

		if (isEngagingPlayer)
		{
			RaycastHit hit;
            Vector3 toPlayer = player.transform.position - me.position;

            // Sweeps a sphere of attackSphereRadius toward the player, up to distance. The first
            // hit that isn't ignored must be tagged Player, so anything solid in between blocks
            // the attack.
            if (Physics.SphereCast(me.position, attackSphereRadius, toPlayer, out hit, distance, ~canSeeSphereCastMask))
			{
				return (hit.collider.tag == "Player") ? true : false;
			}
			else if (!isRobotWarrior)
			{
				// When the sweep hits nothing, a player within meleeAttackDistance still counts; a
				// sphere cast misses colliders it starts inside.
				var colliders = Physics.OverlapSphere (me.position, meleeAttackDistance);
				
				foreach (var col in colliders)
				{
					if (col.tag == "Player")
					{
						return true;
					}
				}
				
				return false;
			}
		}
		
		// Outside engagement this is plain distance, so sensing ignores obstacles.
		return (Vector3.Distance (me.position, playerGO.transform.position) < distance) ? true : false;
	}
	
	public bool Dead
	{
		get
		{
			return stats.isDead;
		}
	}

	IEnumerator SenseSurroundings (float delay)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log (string.Format ("Enemy has begun to sense surroundings (delay={0}s): {1}", delay, name));
		}

		if (delay > 0f)
		{
			yield return new WaitForSeconds (delay);
		}

		// Polls every updateDelay seconds. Because the enemy isn't engaging yet, CanAttackPlayer
		// is a plain distance check against sightDistance (5 by default). The loop ends once
		// PlayerDetected sets isEngagingPlayer.
		while (!isEngagingPlayer)
		{
			yield return updateYield;

			if (playerGO != null)
			{
                if (CanSee(playerGO.transform) && CanAttackPlayer(sightDistance))
				{
					PlayerDetected();
				}
			}
		}
	}

	public bool ForceStopEngage
	{
		set
		{
			forceStopEngage = value;
		}
	}

    void OnRemovedFromRoom()
    {
        if (isEngagingPlayer)
        {
	        // Signals the running EngagePlayer to end without the walk home; the new sensing loop
	        // polls only while isEngagingPlayer is false.
	        ForceStopEngage = true;
            StartCoroutine(SenseSurroundings(UnityEngine.Random.Range(0f, 1f)));
        }
    }

	/// <summary>
	/// The player parameter hides the player field throughout this coroutine.
	/// </summary>
	IEnumerator EngagePlayer (Transform player, bool resetKitingProtection)
	{
		SendMessage ("OnEngagePlayer", SendMessageOptions.DontRequireReceiver);
		// Enabling the component lets LateUpdate turn the enemy toward the player.
		enabled = true;

		if (fogOfWarRevealer != null)
		{
			fogOfWarRevealer.enabled = true;
		}

		isEngagingPlayer = true;

		if (delayBeforeFullyEngage > 0f)
		{
			yield return new WaitForSeconds(delayBeforeFullyEngage);
		}

		if (waypointFollower != null)
		{
			waypointFollower.enabled = false;
		}

		// Cleared after the optional wait, so a cancel raised during delayBeforeFullyEngage is
		// discarded.
		cancelEngage = false;

		if (resetKitingProtection)
		{
			ResetKitingProtection();
		}

		bool returnFromKite = false;
		bool isRanged = (attackType == AttackType.Ranged || attackType == AttackType.Mixed) ? true : false;
        AttackType selectedAttackType = (isRanged) ? AttackType.Ranged : attackType;
        // Ranged enemies stop at part of their range (8 x 0.5 = 4 by default); melee ones stop at
        // meleeProximityDistance (3.5).
        float stoppingDistance = (isRanged) ? rangedAttackDistance * rangeMoveToFactor: meleeProximityDistance;
		navMeshAgent.speed = chaseSpeed;
		navMeshAgent.stoppingDistance = stoppingDistance;
		bool moveAwayFromPlayer = false;

		while (!cancelEngage && !forceStopEngage && !Dead && !playerStats.isDead && player.gameObject.activeSelf)
		{
			// The leash applies only to enemies not bound to a room, e.g. ending the chase once
			// they are more than 20 units from the bounce-back point; room-bound ones are
			// cancelled through OnPlayerExitedRoom.
			if (!remainInRoom && bounceBackWhenKited && Vector3.Distance (me.position, bounceBackPosition) > kiteDistance)
			{
				returnFromKite = true;
				break;
			}

			bool canAttackPlayer = false;

			if (isRanged)
			{
                // Holds last pass's selection, so the comparison below can detect a switch.
                AttackType currentAttackType = selectedAttackType;

                if (attackType == AttackType.Mixed && CanAttackPlayer(meleeAttackDistance))
				{
					canAttackPlayer = true;

					if (rangedWeapons.Length > 0)
					{
						rangedWeapons[currentRangedWeapon].OnStopFire();
					}
					else if (isRobotWarrior)
					{
						foreach (AutoFireMultiMuzzle gun in robotWarriorGuns)
						{
							gun.OnStopFire();
						}
					}

                    selectedAttackType = AttackType.MeleePerfect;
					SendMessage ("OnStopWalking", SendMessageOptions.DontRequireReceiver);
				}
                else if (CanAttackPlayer(rangedAttackDistance))
				{
					// Ranged attacks begin once the agent is within stoppingDistance plus 0.1 of
					// its destination, or continue while the weapon is already firing. Robot
					// warriors read robotWarriorGuns[0], so that array needs at least one gun.
					canAttackPlayer = navMeshAgent.remainingDistance <= stoppingDistance + 0.1f || (isRobotWarrior ? robotWarriorGuns[0].firing : rangedWeapons[currentRangedWeapon].firing);

					// Too close: leave the loop so MoveAwayFromPlayer steps back; robot warriors
					// never retreat.
					if (canAttackPlayer && !isRobotWarrior && Vector3.Distance(me.position, player.position) <= rangedMinimumDistance)
                    {
						canAttackPlayer = false;
                        moveAwayFromPlayer = true;
                        break;
                    }

                    selectedAttackType = AttackType.Ranged;

                    if (canAttackPlayer)
                    {
                        SendMessage("OnStopWalking", SendMessageOptions.DontRequireReceiver);
                    }
				}
                else if (currentAttackType == AttackType.MeleePerfect && navMeshAgent.remainingDistance <= 0.1f)
				{
					canAttackPlayer = true;

					if (rangedWeapons.Length > 0)
					{
						rangedWeapons[currentRangedWeapon].OnStopFire();
					}
					else if (isRobotWarrior)
					{
						foreach (AutoFireMultiMuzzle gun in robotWarriorGuns)
						{
							gun.OnStopFire();
						}
					}

                    selectedAttackType = AttackType.MeleePerfect;
					SendMessage ("OnStopWalking", SendMessageOptions.DontRequireReceiver);
				}

                // On a switch, isAttacking is cleared so the next attack starts fresh; for Ranged,
                // that re-issues OnStartFire.
                if (currentAttackType != selectedAttackType)
				{
					isAttacking = false;
                    currentAttackType = selectedAttackType;
				}
			}
            else if (CanAttackPlayer(meleeAttackDistance) || (CanSee(player) && Vector3.Distance(me.position, player.position) <= Mathf.Max(meleeAttackDistance, meleeProximityDistance)))
			{
				canAttackPlayer = true;
			}

			if (canAttackPlayer)
			{
                switch (selectedAttackType)
				{
				case AttackType.MeleePerfect:
					if (!isAttacking)
					{
						isAttacking = true;
					}

					if (meleeWeapon != null)
					{
						meleeWeapon.Cock (true);
					}

					SendMessage ("OnStopWalking", SendMessageOptions.DontRequireReceiver);
                    SendMessage("OnAttack", selectedAttackType, SendMessageOptions.DontRequireReceiver);

					// The weapon stays cocked for meleeAttackDuration. Without a weapon, damage is
					// rolled once after the swing against meleeAccuracy (1.0 always hits), with no
					// range re-check.
					yield return attackDurationYield;

					if (meleeWeapon != null)
					{
						meleeWeapon.Cock (false);
					}
					else if (meleeWeapon == null && UnityEngine.Random.value < meleeAccuracy)
					{
						playerStats.OnDamage (meleeDamage, -transform.forward, WeaponType.Natural);
					}

					break;

				case AttackType.MeleeSwingAndMiss:
					if (!isAttacking)
					{
						isAttacking = true;
					}

                    SendMessage("OnAttack", selectedAttackType, SendMessageOptions.DontRequireReceiver);

					if (meleeWeapon != null)
					{
						meleeWeapon.Cock (true);
					}

					yield return attackDurationYield;

					if (meleeWeapon != null)
					{
						meleeWeapon.Cock (false);
					}
					else if (meleeWeapon == null && UnityEngine.Random.value < meleeAccuracy && CanAttackPlayer(meleeAttackDistance))
					{
						playerStats.OnDamage (meleeDamage, -transform.forward, WeaponType.Natural);
					}

					break;

				case AttackType.Ranged:
					if (!isAttacking)
					{
						isAttacking = true;

						// Guns start once per attacking stretch and keep their own firing state
						// until OnStopFire.
						if (isRobotWarrior)
						{
							foreach (AutoFireMultiMuzzle gun in robotWarriorGuns)
							{
								gun.OnStartFire();
							}
						}
						else
						{
							rangedWeapons[currentRangedWeapon].OnStartFire();
						}

                        SendMessage("OnAttack", selectedAttackType, SendMessageOptions.DontRequireReceiver);
					}
					else if (isAttacking && !isRobotWarrior && !rangedWeapons[currentRangedWeapon].loopEffects)
					{
						rangedWeapons[currentRangedWeapon].OnStartFire();
                        SendMessage("OnAttack", selectedAttackType, SendMessageOptions.DontRequireReceiver);
						yield return new WaitForSeconds(1f / rangedWeapons[currentRangedWeapon].frequency);
					}

					break;
				}

				// Pads the cycle to meleeAttackDelay (see Awake), for ranged passes too.
				yield return attackYield;
			}
			else
			{
				if (isRanged && rangedWeapons.Length > 0)
				{
					rangedWeapons[currentRangedWeapon].OnStopFire();
				}
				else if (isRobotWarrior)
				{
					foreach (AutoFireMultiMuzzle gun in robotWarriorGuns)
					{
						gun.OnStopFire();
					}
				}

				isAttacking = false;

				SendMessage ("OnChaseObject", player, SendMessageOptions.DontRequireReceiver);
				// The destination is refreshed every frame while the enemy is out of attack range.
				navMeshAgent.SetDestination (player.position);

				yield return null;
			}
		}

		yield return null;
		isAttacking = false;
		isEngagingPlayer = false;

		if (forceStopEngage)
		{
			SendMessage ("OnStopWalking", SendMessageOptions.DontRequireReceiver);
		}

		// Cleared so the next engagement isn't ended at once.
		forceStopEngage = false;

		if (navMeshAgent.enabled)
		{
		    navMeshAgent.Stop ();
		}

		if (isRanged && rangedWeapons.Length > 0)
		{
			rangedWeapons[currentRangedWeapon].OnStopFire();

		}
		else if (isRobotWarrior)
		{
			foreach (AutoFireMultiMuzzle gun in robotWarriorGuns)
			{
				gun.OnStopFire();
			}
		}

        // Exit routing: retreat and re-engage, or walk home. A loop ended by death or by losing
        // the player stops here.
        if (moveAwayFromPlayer)
        {
            StartCoroutine(MoveAwayFromPlayer(player));
        }
        else if (returnFromKite || cancelEngage)
        {
            if (stats.IsAlive)
            {
                yield return StartCoroutine(ReturnFromKite());
                SendMessage("OnStopWalking", SendMessageOptions.DontRequireReceiver);
            }
        }
	}

    IEnumerator MoveAwayFromPlayer(Transform player)
    {
        navMeshAgent.stoppingDistance = 0f;

        // onUnitSphere gives a point on the unit sphere; its x and y become an x/z ground offset
        // scaled by rangedMinimumDistance, so the step is at most that long (1 unit by default).
        var randomPosition = UnityEngine.Random.onUnitSphere * rangedMinimumDistance;
        navMeshAgent.SetDestination(me.position + new Vector3(randomPosition.x, 0f, randomPosition.y));
        SendMessage("OnChaseObject", me, SendMessageOptions.DontRequireReceiver);
        // The half-second wait gives the agent time to compute the path before remainingDistance
        // is polled.
        yield return new WaitForSeconds(0.5f);

        while (navMeshAgent.remainingDistance > float.Epsilon)
        {
            yield return null;
        }

        navMeshAgent.Stop();

        if (!playerStats.isDead && player.gameObject.activeSelf)
        {
            // Re-engages without resetting kiting protection.
            StartCoroutine(EngagePlayer(player, false));
        }
    }

	void OnForcefieldHit ()
	{
		// Cancelling makes EngagePlayer end with the walk home.
		cancelEngage = true;
	}

	void OnPlayerAboutToEnterRoom ()
	{
		enabled = true;
	}

	void OnPlayerExitedRoom (GameObject player)
	{
		if (bounceBackIfPlayerLeavesRoom && isEngagingPlayer)
		{
			cancelEngage = true;
		}
	}

	IEnumerator ReturnFromKite ()
	{
		if (fogOfWarRevealer != null)
		{
			fogOfWarRevealer.enabled = false;
		}

		SendMessage ("OnReturnFromKite", SendMessageOptions.DontRequireReceiver);
		SendMessage ("OnChaseObject", me, SendMessageOptions.DontRequireReceiver);

		if (invincibleWhenBouncingBack)
		{
			stats.invincible = true;
			stats.invincibleField.gameObject.SetActive (true);
		}

		// Saved again here, so ResetKitingProtection restores the speed in use just before this
		// bounce-back.
		originalRegenSpeed = stats.healthRegenerateSpeed;

		if (regenWhenBouncingBack)
		{
			stats.regenerateHealth = true;
			stats.healthRegenerateSpeed = healthRegenSpeedWhenBouncingBack;
			stats.StartCoroutine ("RegenerateHealth");
		}
		
		navMeshAgent.stoppingDistance = 0f;
		// The walk home targets startingPosition; bounceBackPosition only anchors the kite leash.
		navMeshAgent.SetDestination (startingPosition);
		yield return new WaitForSeconds (0.5f);
		
		// Arrival is counted at 0.25 units from the destination.
		while (navMeshAgent.remainingDistance > 0.25f)
		{
			yield return null;
		}

		navMeshAgent.Stop ();

		ResetKitingProtection();

		// Health is restored fully, whether or not regen was on.
		stats.health = stats.maxHealth;
		cancelEngage = false;
	}

	void ResetKitingProtection ()
	{
		if (invincibleWhenBouncingBack)
		{
			stats.invincible = false;
			stats.invincibleField.gameObject.SetActive (false);
		}

		if (regenWhenBouncingBack)
		{
			stats.regenerateHealth = false;
			stats.healthRegenerateSpeed = originalRegenSpeed;
			stats.StopCoroutine ("RegenerateHealth");
		}

		// At the start of an engagement isEngagingPlayer is already true, so sensing restarts here
		// only when this is called at the end of ReturnFromKite.
		if (canSensePlayer && !isEngagingPlayer)
		{
            StartCoroutine(SenseSurroundings(UnityEngine.Random.Range(0f, 1f)));
		}
	}
}
