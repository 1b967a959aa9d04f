using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
	// J21: a zombie senses the player, walks up, claws him in melee and, shot dead, gives XP and clears its room
	[Fact]
	public void ZombieChasesClawsAndDiesForXPAndItsRoom()
	{
		Player player = MakePlayer(new Vector3(0f, 0f, 4.5f));
		Enemy zombie = MakeEnemy("Zombie", Vector3.zero, typeof(ZombieAnimationController), "idle", "walk01", "run", "attack");
		Claw(zombie);
		Light cleared = InRoom(zombie.gameObject);
		var sounds = zombie.gameObject.AddComponent<EnemyAudioController>();
		sounds.death.source = Sound(zombie.gameObject);
		zombie.gameObject.SetActive(true);

		Assert.True(Host.RunUntil(() => player.Stats.health < 100f, 10f));
		Assert.True(zombie.transform.position.z > 0.9f);
		Assert.True(zombie.animation["attack"].enabled);
		Assert.Equal(99f, player.Stats.health);

		zombie.GetComponent<Stats>().OnDamage(500f, Vector3.forward, WeaponType.Ballistic);
		Host.RunFor(0.6f);
		Assert.True(sounds.death.source.isPlaying);
		Host.RunFor(2f);
		Assert.False(zombie.gameObject.activeSelf);
		Assert.Equal(7, player.XP);
		Assert.True(cleared.enabled);
		Assert.Empty(errors);
	}

	// an enemy lured further than its kite distance (20) from where it bounces back to walks home invincible, and
	// is healed once there
	[Fact]
	public void KitedEnemyReturnsHomeInvincibleAndHealed()
	{
		Player player = MakePlayer(new Vector3(0f, 0f, 4.5f));
		Enemy zombie = MakeEnemy("Zombie", Vector3.zero, typeof(ZombieAnimationController), "idle", "walk01", "run", "attack");
		zombie.bounceBackReference = Make("Post").transform;
		zombie.bounceBackReference.position = new Vector3(0f, 0f, -19.6f);
		zombie.gameObject.SetActive(true);
		var stats = zombie.GetComponent<Stats>();
		stats.OnDamage(60f, Vector3.forward, WeaponType.Ballistic);

		Assert.True(Host.RunUntil(() => stats.invincible, 10f));
		Assert.True(stats.invincibleField.gameObject.activeSelf);
		Assert.False(stats.OnDamage(60f, Vector3.forward, WeaponType.Ballistic));
		Assert.True(Host.RunUntil(() => !stats.invincible, 5f));
		Assert.True(zombie.transform.position.magnitude < 0.3f);
		Assert.Equal(100f, stats.health);
		Assert.Empty(errors);
	}

	// J21: the player walking into an encounter's trigger sets its enemies on him, though they are too far off to see him
	[Fact]
	public void AnEncounterSetsItsEnemiesOnThePlayerWhoWalksIn()
	{
		Player player = MakePlayer(Vector3.zero);
		var go = Asleep("Encounter");
		go.transform.position = new Vector3(0f, 0f, 3f);
		go.AddComponent<BoxCollider>().isTrigger = true;
		var enemies = new Enemy[2];
		for (int i = 0; i < 2; i++)
		{
			enemies[i] = MakeEnemy("Zombie", new Vector3(i == 0 ? 8f : -8f, 0f, 3f), typeof(ZombieAnimationController), "idle", "walk01", "run", "attack");
			enemies[i].transform.parent = go.transform;
			enemies[i].gameObject.SetActive(true);
		}
		var encounter = go.AddComponent<Encounter>();
		go.SetActive(true);
		Host.RunFor(1f);
		Assert.Equal(8f, enemies[0].transform.position.x);

		player.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 3f));
		Host.RunFor(2f);
		Assert.True(encounter.Started);
		foreach (Enemy enemy in enemies) Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) < 7.5f);
		Assert.Empty(errors);
	}

	// a melee enemy with no weapon of its own, killed during its swing, does not hit the player after it has died
	[Fact]
	public void EnemyKilledMidSwingDoesNotHitAfterDeath()
	{
		Player player = MakePlayer(new Vector3(0f, 0f, 3f));
		Enemy alien = MakeEnemy("Alien", Vector3.zero, typeof(AlienAnimationController), "idle", "idle-stretch", "death", "walk", "attack");
		alien.gameObject.SetActive(true);

		Assert.True(Host.RunUntil(() => alien.animation["attack"].enabled, 5f));
		alien.GetComponent<Stats>().OnDamage(500f, Vector3.forward, WeaponType.Ballistic);
		Host.RunFor(2.5f);
		Assert.Equal(100f, player.Stats.health);
		Assert.Empty(errors);
	}

	// an enemy is scaled from the player's level (5) by its curves, and one qualified for a higher level is left out
	[Fact]
	public void EnemiesScaleWithThePlayersLevelOrStayOut()
	{
		Make("DataManager", typeof(DataManager)).GetComponent<DataManager>().SetInt("level", 5);
		MakePlayer(new Vector3(0f, 0f, 20f));
		Enemy brute = MakeEnemy("Brute", Vector3.zero, typeof(ZombieAnimationController), "idle", "walk01", "run", "attack");
		MeleeWeapon claw = Claw(brute);
		var scale = brute.gameObject.AddComponent<ScaleEnemyDifficulty>();
		scale.levelCurve = AnimationCurve.Linear(1f, 1f, 11f, 11f);
		scale.healthCurve = scale.meleeDamageCurve = AnimationCurve.Linear(0f, 0.5f, 200f, 0.5f);
		scale.meleeAccuracyCurve = AnimationCurve.Linear(0f, -0.5f, 200f, -0.5f);
		Enemy elite = MakeEnemy("Elite", Vector3.right, typeof(ZombieAnimationController), "idle", "walk01", "run", "attack");
		elite.gameObject.AddComponent<QualifiedByPlayerLevel>().what = 6;
		brute.gameObject.SetActive(true);
		elite.gameObject.SetActive(true);
		Host.Frame();

		Assert.Equal(6, brute.level);
		Assert.Equal(150f, brute.GetComponent<Stats>().health);
		Assert.Equal(1.5f, claw.damage);
		Assert.Equal(0.5f, claw.accuracy);
		Assert.False(elite.gameObject.activeSelf);
		Assert.Empty(errors);
	}

	// J22 (and J21's ranged attack): a cyborg runs its patrol toward the player, stops to shoot him with its gun pose up,
	// and plays its death when shot dead; destroyed, it leaves no handler on the player's death
	[Fact]
	public void CyborgAnimatesPatrolAttackAndDeath()
	{
		Player player = MakePlayer(new Vector3(0f, 0f, 7f));
		Enemy cyborg = MakeEnemy("Cyborg", Vector3.zero, typeof(CyborgAnimationController), "idle", "death", "run", "gun-start");
		cyborg.GetComponent<CyborgAnimationController>().gunArmBone = cyborg.transform;
		cyborg.attackType = Enemy.AttackType.Ranged;
		cyborg.rangedWeapons = new AutoFire[] { Gun(cyborg.transform) };
		Patrol(cyborg, new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, 4f));
		cyborg.gameObject.SetActive(true);
		Animation animation = cyborg.animation;

		Host.RunFor(1f);
		Assert.True(animation["run"].weight > 0.5f);
		Assert.Equal(0.05f, animation["run"].speed, 3);
		Assert.True(Host.RunUntil(() => player.Stats.health < 100f, 20f));
		Assert.True(animation["gun-start"].enabled);
		Assert.False(animation["run"].enabled);

		cyborg.GetComponent<Stats>().OnDamage(500f, Vector3.forward, WeaponType.Ballistic);
		Host.RunFor(0.5f);
		Assert.True(animation["death"].enabled);
		Assert.False(cyborg.rangedWeapons[0].firing);
		UnityEngine.Object.Destroy(cyborg.gameObject);
		Host.Frame();
		var died = (Delegate)typeof(Stats).GetField("OnDied", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player.Stats);
		Assert.DoesNotContain(died?.GetInvocationList() ?? new Delegate[0], d => d.Target is UnityEngine.Object o && o == null);
		Assert.Empty(errors);
	}

	// J23: a zombie walks its waypoint group in order, waits where a waypoint says, and stops at the last one
	[Fact]
	public void ZombiePatrolsItsWaypointsPausingAndStopping()
	{
		Enemy zombie = MakeEnemy("Zombie", Vector3.zero, typeof(ZombieAnimationController), "idle", "walk01", "run", "attack");
		Patrol(zombie, new Vector3(1f, 0f, 0f), new Vector3(1f, 0f, 1f), new Vector3(0f, 0f, 1f));
		zombie.gameObject.SetActive(true);
		var agent = zombie.GetComponent<NavMeshAgent>();
		Transform me = zombie.transform;

		Host.Frame();
		Assert.Equal(new Vector3(1f, 0f, 0f), agent.destination);
		Assert.True(Host.RunUntil(() => agent.destination.z == 1f, 10f));
		Assert.Equal(1f, agent.destination.x);
		Assert.True(Host.RunUntil(() => agent.velocity == Vector3.zero, 10f));
		Vector3 pause = me.position;
		Host.RunFor(0.9f);
		Assert.Equal(pause, me.position);
		Assert.True(Host.RunUntil(() => agent.destination.x == 0f, 1f));
		Assert.True(Host.RunUntil(() => agent.velocity == Vector3.zero, 10f));
		Vector3 stop = me.position;
		Host.RunFor(3f);
		Assert.Equal(stop, me.position);
		Assert.True(Vector3.Distance(stop, new Vector3(0f, 0f, 1f)) < 0.75f);
		Assert.Empty(errors);
	}

	// J24: the player walks into a sentry gun's sensor; it turns to him, fires bursts, reloads when dry, and shot dead
	// it hides, leaves its wreck, clears its room and gives XP
	[Fact]
	public void SentryGunTracksFiresReloadsAndDiesToAWreck()
	{
		Player player = MakePlayer(new Vector3(6f, 0f, 0f));
		var mount = Asleep("Sentry");
		mount.tag = "Enemy";
		mount.AddComponent<BoxCollider>();
		var stats = mount.AddComponent<Stats>();
		stats.ammo = 6;
		var wreck = mount.AddComponent<TurretDestruction>();
		wreck.box = mount.collider;
		wreck.scorchMarkPrefabs = new[] { Host.Prefab("Scorch") };
		wreck.destructionPrefabs = new[] { Host.Prefab("Debris") };
		var head = new GameObject("Head");
		head.transform.parent = mount.transform;
		new GameObject("muzzleFlash").transform.parent = head.transform;
		new GameObject("bulletSpawn").transform.parent = head.transform;
		head.AddComponent<SphereCollider>().isTrigger = true;
		head.AddComponent<AudioSource>().clip = new AudioClip();
		head.AddComponent<SentryGun>();
		var gun = head.AddComponent<AutoFireSingleBullet>();
		gun.muzzleFlashFront = head.transform.Find("muzzleFlash").gameObject;
		gun.bulletPrefab = Host.Prefab("Tracer");
		gun.bulletPrefab.AddComponent<SimpleBullet>();
		gun.infiniteAmmo = true;
		Light cleared = InRoom(head);
		stats.dieSignals.receivers = new[]
		{
			new ReceiverItem { receiver = head, action = "OnKilled" }, new ReceiverItem { receiver = mount, action = "OnKilled" }
		};
		mount.SetActive(true);

		Assert.True(Host.RunUntil(() => player.Stats.health < 100f, 2f));
		Assert.True(Host.RunUntil(() => stats.ammo == 0, 2f));
		Assert.True(Vector3.Angle(head.transform.forward, Vector3.right) < 1f);
		Assert.True(Host.RunUntil(() => stats.ammo > 90, 2.5f));

		stats.OnDamage(500f, Vector3.forward, WeaponType.Ballistic);
		Host.Frame();
		Assert.False(head.activeSelf);
		Assert.True(wreck.scorchMarks[0].activeSelf);
		Assert.False(mount.collider.enabled);
		Assert.NotNull(GameObject.Find("Debris(Clone)"));
		Assert.True(cleared.enabled);
		Assert.Equal(7, player.XP);
		Assert.Empty(errors);
	}

	// J24: a turret whose head sits above the player's floor turns to him in its sensor at its rotate speed, fires at
	// him, follows him there when something else has left its sensor, and stops when its circuit goes off
	[Fact]
	public void TurretTurnsFiresAndObeysItsCircuit()
	{
		Player player = MakePlayer(new Vector3(20f, 0f, 0f));
		var mount = Asleep("Turret Mount");
		mount.AddComponent<Stats>();
		var head = new GameObject("Turret");
		head.transform.parent = mount.transform;
		head.AddComponent<SphereCollider>().isTrigger = true;
		head.GetComponent<SphereCollider>().radius = 8f;
		head.transform.localPosition = new Vector3(0f, 0.8f, 0f);
		head.AddComponent<Turret>().halfFOV = 8f;
		MultiMuzzle(head.transform);
		var circuit = Make("Circuit", typeof(Circuit)).GetComponent<Circuit>();
		circuit.startActive = true;
		circuit.otherNodes.Add(head);
		mount.SetActive(true);
		Host.RunFor(1f);

		player.GetComponent<CharacterController>().Move(new Vector3(-15f, 0f, 0f));
		Host.RunFrames(3);
		Assert.InRange(Vector3.Angle(head.transform.forward, Vector3.right), 60f, 85f);
		Assert.True(Host.RunUntil(() => player.Stats.health < 100f, 3f));
		Host.RunFor(1f);
		Assert.True(Vector3.Angle(head.transform.forward, Vector3.right) < 1f);
		var crate = Make("Crate", typeof(CharacterController)).GetComponent<CharacterController>();
		crate.transform.position = new Vector3(0f, 0f, -5f);
		Host.RunFrames(2);
		crate.Move(new Vector3(0f, 0f, -20f));
		player.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 4f));
		Host.RunFor(1f);
		Assert.True(Vector3.Angle(head.transform.forward, new Vector3(5f, 0f, 4f)) < 1f);

		circuit.Toggle();
		Host.RunFor(0.5f);
		float health = player.Stats.health;
		Host.RunFor(2f);
		Assert.Equal(health, player.Stats.health);
		Assert.Empty(errors);
	}

	// J24: a robot's point-blank trigger hurts the player standing in it while its guns fire (weapon count times their
	// damage, as often as they fire), and nobody else
	[Fact]
	public void RobotHurtsThePlayerAtPointBlankWhileFiring()
	{
		Player player = MakePlayer(new Vector3(10f, 0f, 0f));
		var robot = Asleep("Robot");
		robot.layer = LayerMask.NameToLayer("Enemy");
		robot.transform.rotation = Quaternion.LookRotation(Vector3.back);
		AutoFireMultiMuzzle guns = MultiMuzzle(robot.transform);
		var upMyAss = PointBlank(robot.transform).AddComponent<UpRobotsAss>();
		upMyAss.robotAutoFireScript = guns;
		upMyAss.weaponCountMultiplier = 2;
		var crate = Make("Crate", typeof(BoxCollider), typeof(Stats), typeof(Rigidbody));
		crate.GetComponent<Rigidbody>().isKinematic = true;
		crate.transform.position = new Vector3(0f, 0f, 1f);
		robot.SetActive(true);
		guns.OnStartFire();

		Host.RunFor(1f);
		Assert.Equal(100f, player.Stats.health);
		player.GetComponent<CharacterController>().Move(new Vector3(-9f, 0f, 0f));
		Host.RunFor(0.51f);
		Assert.Equal(100f - 5 * 4f, player.Stats.health, 3);
		guns.OnStopFire();
		Host.RunFor(0.5f);
		Assert.Equal(80f, player.Stats.health, 3);
		Assert.Equal(100f, crate.GetComponent<Stats>().health);
		Assert.Empty(errors);
	}

	// J24: a turret's point-blank trigger hurts the player standing in it while its guns fire, and nobody while only
	// something else stands in it
	[Fact]
	public void TurretHurtsOnlyThePlayerAtPointBlank()
	{
		Player player = MakePlayer(new Vector3(10f, 0f, 0f));
		Make("Crate", typeof(CharacterController)).transform.position = new Vector3(0f, 0f, 1f);
		var turret = Asleep("Turret");
		AutoFireMultiMuzzle guns = MultiMuzzle(turret.transform);
		PointBlank(turret.transform).AddComponent<UpTurretsAss>().turretAutofireScript = guns;
		turret.SetActive(true);
		guns.OnStartFire();

		Host.RunFor(1f);
		Assert.Equal(100f, player.Stats.health);
		player.GetComponent<CharacterController>().Move(new Vector3(-9f, 0f, -1f));
		Host.RunFor(0.51f);
		Assert.Equal(100f - 5 * 2f, player.Stats.health, 3);
		Assert.Empty(errors);
	}

	// J25: a barrel shot dead explodes: every Stats in range it can see takes its damage by the falloff curve, one behind
	// a wall none; the camera shakes, the explosion plays and the scorch mark shows
	[Fact]
	public void ShotBarrelExplodesOnWhatItCanSee()
	{
		Player player = MakePlayer(new Vector3(4f, 0f, 0f));
		Transform camera = ShakyCamera();
		Stats near = Target(new Vector3(0f, 0f, 2f)), hidden = Target(new Vector3(-3f, 0f, 0f)), far = Target(new Vector3(0f, 0f, -12f));
		Make("Wall", typeof(BoxCollider)).transform.position = new Vector3(-1.5f, 0f, 0f);
		var go = Asleep("Exploding Barrel");
		go.AddComponent<CapsuleCollider>();
		var stats = go.AddComponent<Stats>();
		stats.dieSignals.receivers = new[] { new ReceiverItem { receiver = go, action = "Explode" } };
		var barrel = go.AddComponent<ExplodingBarrel>();
		barrel.damageLayers = 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy");
		barrel.damageCurve = AnimationCurve.Linear(0f, 1f, 10f, 0f);
		barrel.explodeEffect = Host.Prefab("Explosion");
		barrel.scorchMarkFloorPrefab = Host.Prefab("Scorch");
		barrel.scorchFloorRef = go.transform;
		go.SetActive(true);
		Host.Frame();
		Assert.False(barrel.scorchMarkFloor.activeSelf);

		stats.OnDamage(200f, Vector3.forward, WeaponType.Ballistic);
		Host.RunFrames(2);
		Assert.Equal(100f - 25f * 0.6f, player.Stats.health, 3);
		Assert.Equal(100f - 25f * 0.8f, near.health, 3);
		Assert.Equal(100f, hidden.health);
		Assert.Equal(100f, far.health);
		Assert.NotEqual(Vector3.zero, camera.localPosition);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.True(barrel.scorchMarkFloor.activeSelf);
		Assert.Empty(errors);
	}

	// J25: a launched grenade that strikes an enemy first explodes there, hurting it and, less, what else is in range; one
	// that strikes nothing explodes when its fuse runs out
	[Fact]
	public void GrenadeExplodesOnItsTargetOrOnItsFuse()
	{
		ShakyCamera();
		Stats struck = Target(new Vector3(0f, 0f, 1.5f)), beside = Target(new Vector3(3f, 0f, 1.5f));
		var grenade = Host.Prefab("Grenade");
		grenade.AddComponent<Rigidbody>();
		grenade.AddComponent<SphereCollider>().radius = 0.2f;
		var bullet = grenade.AddComponent<GrenadeBullet>();
		bullet.lifeTime = 2f;
		bullet.damageLayers = 1 << LayerMask.NameToLayer("Enemy");
		bullet.damageCurve = AnimationCurve.Linear(0f, 1f, 5f, 0f);
		bullet.explosionRadius = 5f;
		bullet.explodeEffect = Host.Prefab("Explosion");
		var launcher = Asleep("Launcher");
		launcher.AddComponent<AudioSource>();
		var fire = launcher.AddComponent<AutoFireProjectile>();
		fire.muzzleFlashFront = new GameObject("Flash");
		fire.bulletPrefab = grenade;
		fire.infiniteAmmo = true;
		fire.frequency = 1f;
		fire.damagePerSecond = 50f;
		launcher.SetActive(true);
		Func<int> explosions = () =>
			Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Explosion(Clone)").Length;

		fire.OnStartFire();
		Host.Frame();
		fire.OnStopFire();
		Assert.True(Host.RunUntil(() => explosions() == 1, 1f));
		Assert.InRange(struck.health, 50f, 75f);
		Assert.InRange(beside.health, struck.health + 1f, 99f);

		launcher.transform.rotation = Quaternion.LookRotation(Vector3.back);
		Host.RunFor(1f);
		fire.OnStartFire();
		Host.Frame();
		fire.OnStopFire();
		Host.RunFor(1.8f);
		Assert.Equal(1, explosions());
		Assert.True(Host.RunUntil(() => explosions() == 2, 0.5f));
		Assert.Null(GameObject.Find("Grenade(Clone)"));
		Assert.Empty(errors);
	}

	// J25: the player crosses a trip laser; its bomb blows up the wall it is set to, hurts what is in range by the falloff
	// curve, shakes the camera, shows its scorch marks a moment later and is gone
	[Fact]
	public void TrippedLaserSetsOffItsBomb()
	{
		Player player = MakePlayer(new Vector3(3f, 0f, 4f));
		Transform camera = ShakyCamera();
		Stats crate = Target(new Vector3(2f, 0f, 0f));
		Make("Wall", typeof(BoxCollider)).transform.position = new Vector3(0f, 0f, 6.5f);
		var blowUp = Make("Weak Wall", typeof(WallBlowUp));
		var go = Asleep("TripLaserBomb");
		var bomb = go.AddComponent<TripLaserBomb>();
		bomb.damageLayers = 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy");
		bomb.damageCurve = AnimationCurve.Linear(0f, 1f, 6f, 0f);
		bomb.explosionPrefab = Host.Prefab("Explosion");
		bomb.spawnExplosionAt = bomb.scorchFloorRef = bomb.scorchWallRef = go.transform;
		bomb.scorchMarkFloorPrefab = Host.Prefab("Floor Scorch");
		bomb.scorchMarkWallPrefab = Host.Prefab("Wall Scorch");
		bomb.signalsOnDestroy.receivers = new[] { new ReceiverItem { receiver = blowUp, action = "BlowUp" } };
		var laser = new GameObject("Laser");
		laser.transform.parent = go.transform;
		laser.transform.localPosition = Vector3.forward;
		laser.AddComponent<LineRenderer>();
		laser.AddComponent<CapsuleCollider>().isTrigger = true;
		laser.GetComponent<CapsuleCollider>().direction = 2;
		laser.AddComponent<TripLaser>().tripListener = go;
		go.SetActive(true);
		Host.RunFrames(3);

		var walk = player.GetComponent<CharacterController>();
		walk.Move(new Vector3(-3f, 0f, 0f));
		Host.RunFrames(2);
		walk.Move(new Vector3(-3f, 0f, 0f));
		Host.Frame();
		Assert.Equal(100f - 100f / 3f, player.Stats.health, 3);
		Assert.Equal(100f - 100f * 2f / 3f, crate.health, 3);
		Assert.NotEqual(Vector3.zero, camera.localPosition);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.False(blowUp.activeSelf);
		Assert.False(bomb.scorchMarkFloor.activeSelf);
		Host.RunFor(0.6f);
		Assert.True(bomb.scorchMarkFloor.activeSelf && bomb.scorchMarkWall.activeSelf);
		Assert.False(go.activeSelf);
		Assert.Empty(errors);
	}

	// J23: a PathFollow object goes along its path and back again; its PlayerAnimation plays the move animation whose
	// velocity matches its own (MoveAnimation), sideways on the first leg and forward on the second
	[Fact]
	public void PathFollowerGoesBackAndForthWithMatchingMoveAnimations()
	{
		var go = Asleep("Drone");
		var animation = go.AddComponent<Animation>();
		var moves = new MoveAnimation[2];
		string[] names = { "strafe", "walk" };
		Vector3[] velocities = { Vector3.right, Vector3.forward };
		for (int i = 0; i < 2; i++)
		{
			var clip = new AnimationClip { name = names[i] };
			animation.AddClip(clip, names[i]);
			moves[i] = new MoveAnimation { clip = clip, velocity = velocities[i] };
		}
		go.AddComponent<PlayerAnimation>().moveAnimations = moves;
		var follow = go.AddComponent<PathFollow>();
		follow.Path = new[] { Vector3.zero, new Vector3(2f, 0f, 0f), new Vector3(2f, 0f, 2f) };
		go.SetActive(true);

		Host.RunFor(1f);
		Assert.True(Vector3.Distance(go.transform.position, new Vector3(1f, 0f, 0f)) < 0.05f);
		Assert.True(moves[0].currentBest && animation.IsPlaying("strafe"));
		Assert.Equal(90f, moves[0].angle);
		Host.RunFor(2f);
		Assert.True(Vector3.Distance(go.transform.position, new Vector3(2f, 0f, 1f)) < 0.05f);
		Assert.True(moves[1].currentBest && animation.IsPlaying("walk"));
		Host.RunFor(2f);
		Assert.True(Vector3.Distance(go.transform.position, new Vector3(2f, 0f, 1f)) < 0.05f);
		Host.RunFor(2f);
		Assert.True(Vector3.Distance(go.transform.position, new Vector3(1f, 0f, 0f)) < 0.05f);
		Assert.Empty(errors);
	}

	// ---- the scene's objects ----

	// a waypoint group "patrol" (on the Ignore Raycast layer) through the given points (the second one pauses 1 s, the
	// last one stops), in the scene's WaypointManager, and the enemy's WaypointFollower on it
	protected static void Patrol(Enemy enemy, params Vector3[] points)
	{
		if (UnityEngine.Object.FindObjectOfType<WaypointManager>() == null) Make("Waypoints", typeof(WaypointManager));
		var go = Asleep("Patrol");
		var group = go.AddComponent<WaypointGroup>();
		group.name = "patrol";
		for (int i = 0; i < points.Length; i++)
		{
			var w = Make("Waypoint " + i, typeof(Waypoint)).GetComponent<Waypoint>();
			w.transform.position = points[i];
			w.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			w.stopHere = i == points.Length - 1;
			w.pauseAndWaitForMin = w.pauseAndWaitForMax = i == 1 ? 1f : 0f;
			group.waypoints.Add(w);
		}
		go.SetActive(true);
		enemy.gameObject.AddComponent<WaypointFollower>().waypointGroupName = "patrol";
	}

	// a room (one segment) that must see the object destroyed, and the lamp its RoomLinks switch on once it is cleared; the
	// object's own script (an enemy's, a sentry gun's) reports its death, so its RoomObject is set to Never as in a scene
	// (Photon's stand-in also has a class named Room, so the level's is reached through RoomObject.room)
	protected static Light InRoom(GameObject member)
	{
		var go = Asleep("Room");
		dynamic room = go.AddComponent(typeof(RoomObject).GetField("room").FieldType);
		var ro = member.AddComponent<RoomObject>();
		ro.mustBeDestroyed = true;
		ro.whenToNotifyDestroy = RoomObject.WhenToNotifyDestroyed.Never;
		ro.room = room;
		room.segments.Add(room);
		room.roomObjects.Add(ro);
		var lamp = Make("Lamp", typeof(Light), typeof(BehaviourEnabledRoomCleared));
		lamp.GetComponent<BehaviourEnabledRoomCleared>().behaviours = new Behaviour[] { lamp.GetComponent<Light>() };
		go.GetComponent<RoomLinks>().listeners = new[] { new RoomLinks.Listener { listener = lamp } };
		go.SetActive(true);
		return lamp.GetComponent<Light>();
	}

	// a claw: a trigger reaching 3.5 ahead (the melee enemy's stopping distance) holding its MeleeWeapon
	protected static MeleeWeapon Claw(Enemy enemy)
	{
		var claw = new GameObject("Claw");
		claw.layer = enemy.gameObject.layer;
		claw.transform.parent = enemy.transform;
		claw.transform.localPosition = new Vector3(0f, 0f, 2.5f);
		claw.AddComponent<SphereCollider>().isTrigger = true;
		claw.GetComponent<SphereCollider>().radius = 1f;
		return enemy.meleeWeapon = claw.AddComponent<MeleeWeapon>();
	}

	// a gun on an arm of the holder: an AutoFireSingleBullet with its raycast (past the holder's layer and Ignore
	// Raycast), muzzle flash and tracer bullet, endless ammo
	protected static AutoFire Gun(Transform holder)
	{
		var bullet = Host.Prefab("Tracer");
		bullet.AddComponent<SimpleBullet>();
		var arm = new GameObject("Arm");
		arm.transform.parent = holder;
		arm.transform.localPosition = Vector3.zero;
		var gun = new GameObject("Gun");
		gun.transform.parent = arm.transform;
		gun.transform.localPosition = Vector3.zero;
		var flash = new GameObject("Flash");
		flash.transform.parent = gun.transform;
		gun.AddComponent<PerFrameRaycast>().layersToIgnore = 1 << holder.gameObject.layer | 1 << LayerMask.NameToLayer("Ignore Raycast");
		var autoFire = gun.AddComponent<AutoFireSingleBullet>();
		autoFire.muzzleFlashFront = flash;
		autoFire.bulletPrefab = bullet;
		autoFire.infiniteAmmo = true;
		return autoFire;
	}

	// a sound of an enemy: an AudioSource with a clip, that doesn't play by itself
	protected static AudioSource Sound(GameObject on)
	{
		var source = new GameObject("Sound").AddComponent<AudioSource>();
		source.transform.parent = on.transform;
		source.clip = new AudioClip();
		source.playOnAwake = false;
		return source;
	}

	// the guns of a turret or robot under the holder: an AutoFireMultiMuzzle with its raycast, one muzzle and a tracer
	protected static AutoFireMultiMuzzle MultiMuzzle(Transform holder)
	{
		var gun = new GameObject("Guns");
		gun.transform.parent = holder;
		gun.transform.localPosition = Vector3.zero;
		gun.transform.localRotation = Quaternion.identity;
		gun.AddComponent<PerFrameRaycast>().layersToIgnore = 1 << LayerMask.NameToLayer("Enemy");
		var guns = gun.AddComponent<AutoFireMultiMuzzle>();
		guns.spawnPoints = new[] { gun.transform };
		guns.bulletPrefab = Host.Prefab("Tracer");
		guns.bulletPrefab.AddComponent<SimpleBullet>();
		return guns;
	}

	// a point-blank trigger, 2 units round the holder
	protected static GameObject PointBlank(Transform holder)
	{
		var blank = new GameObject("Point Blank");
		blank.transform.parent = holder;
		blank.AddComponent<SphereCollider>().isTrigger = true;
		blank.GetComponent<SphereCollider>().radius = 2f;
		return blank;
	}

	// the main camera with its shake
	protected static Transform ShakyCamera()
	{
		var camera = Make("Main Camera", typeof(Camera), typeof(CameraShake));
		camera.tag = "MainCamera";
		var shake = camera.GetComponent<CameraShake>();
		shake.shakeTime = 0.5f;
		shake.shakeDistance = 0.1f;
		return camera.transform;
	}

	// something with Stats, tagged Enemy on the Enemy layer, at the given place
	protected static Stats Target(Vector3 at)
	{
		var go = Make("Crate", typeof(BoxCollider), typeof(Stats));
		go.tag = "Enemy";
		go.layer = LayerMask.NameToLayer("Enemy");
		go.transform.position = at;
		return go.GetComponent<Stats>();
	}

	// the player as a mission scene holds him: Stats, a CharacterController, his armory with one gun; a DataManager
	// beside him unless the scene has one
	protected static Player MakePlayer(Vector3 at)
	{
		if (UnityEngine.Object.FindObjectOfType<DataManager>() == null) Make("DataManager", typeof(DataManager));
		var go = Asleep("Player");
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("Player");
		go.transform.position = at;
		go.AddComponent<CharacterController>();
		go.AddComponent<Stats>();
		var gun = new GameObject("Gun");
		gun.transform.parent = go.transform;
		var flash = new GameObject("Flash");
		flash.transform.parent = gun.transform;
		gun.AddComponent<PerFrameRaycast>();
		var autoFire = gun.AddComponent<AutoFireSingleBullet>();
		autoFire.muzzleFlashFront = flash;
		autoFire.infiniteAmmo = true;
		gun.AddComponent<LineRenderer>();
		gun.AddComponent<LaserScope>().pointer = Make("Pointer", typeof(MeshRenderer));
		go.AddComponent<Armory>().weapons = new[] { new Armory.Weapon { name = "rifle", nodeOnPlayer = gun.transform, infiniteAmmo = true } };
		var player = go.AddComponent<Player>();
		go.SetActive(true);
		return player;
	}

	// an enemy, left inactive for the caller to finish: collider, Animation with the clips its controller plays, the
	// controller, Enemy (with its Stats, HealthBar and NavMeshAgent), its invincibility field, and its death signal to Killed
	protected static Enemy MakeEnemy(string name, Vector3 at, Type controller, params string[] clips)
	{
		var go = Asleep(name);
		go.layer = LayerMask.NameToLayer("Enemy");
		go.transform.position = at;
		go.AddComponent<CharacterController>();
		var animation = go.AddComponent<Animation>();
		foreach (string clip in clips) animation.AddClip(new AnimationClip(), clip);
		var animator = go.AddComponent(controller);
		var own = controller.GetField("animation");
		if (own != null) own.SetValue(animator, animation);
		var enemy = go.AddComponent<Enemy>();
		var field = new GameObject("Forcefield");
		field.transform.parent = go.transform;
		go.GetComponent<Stats>().invincibleField = field.transform;
		go.GetComponent<Stats>().dieSignals.receivers = new[] { new ReceiverItem { receiver = go, action = "Killed" } };
		return enemy;
	}
}
