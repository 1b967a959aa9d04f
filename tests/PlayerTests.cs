using UnityEngine;
using VirtualGoodsFramework;
using Xunit;

public class PlayerTests : GameTest
{
	protected Joystick firePad, movePad;
	protected Armory armory;
	protected Stats stats;

	// the fire pad (found first, so its finger fires) and the move pad further left, as a mission scene's HUD holds them
	protected void MakePads()
	{
		firePad = Make("FirePad", typeof(Joystick)).GetComponent<Joystick>();
		firePad.guiTexture.pixelInset = new Rect(1000f, 80f, 200f, 200f);
		movePad = Make("MovePad", typeof(Joystick)).GetComponent<Joystick>();
		movePad.guiTexture.pixelInset = new Rect(80f, 80f, 200f, 200f);
	}

	// the player as a mission scene holds him: Stats (saved, with a force field and an armor sound), vitality kits, an
	// Armory of an endless pistol, a rifle, a plasma rifle and a shotgun on the catalogue's ammo, the level-up effect, the move controller
	protected Player MakePlayer(int defaultWeapon = 0)
	{
		MakePads();
		GameObject bullet = Host.Prefab("Bullet");
		bullet.AddComponent<SimpleBullet>();
		GameObject bolt = Host.Prefab("PlasmaBolt");
		bolt.AddComponent<SphereCollider>().isTrigger = true;
		((SphereCollider)bolt.collider).radius = 0.1f;
		bolt.AddComponent<Rigidbody>().useGravity = false;
		var flight = bolt.AddComponent<RealBullet>();
		flight.speed = 20f;
		flight.lifeTime = 2f;
		GameObject go = Asleep("Player");
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("Player");
		go.AddComponent<CharacterController>();
		stats = go.AddComponent<Stats>();
		stats.isPersisted = true;
		GameObject field = Child(go, "ForceField");
		field.AddComponent<PersonalForceFieldController>().renderers = new Renderer[] { field.AddComponent<MeshRenderer>() };
		stats.invincibleField = field.transform;
		GameObject armorSound = Child(go, "ArmorSound");
		armorSound.AddComponent<AudioSource>();
		stats.armorSound = armorSound.AddComponent<PlaySound>();
		stats.armorSound.sound = new AudioClip { name = "armor" };
		armory = go.AddComponent<Armory>();
		armory.defaultWeapon = defaultWeapon;
		armory.weapons = new[] {
			Weapon(go, "pistol", "", WeaponType.Ballistic, typeof(AutoFireSingleBullet), bullet),
			Weapon(go, "rapidfire", "rapidfire_ammo", WeaponType.Energy, typeof(AutoFireSingleBullet), bullet),
			Weapon(go, "plasmarifle", "plasmarifle_ammo", WeaponType.Energy, typeof(AutoFireProjectile), bolt),
			Weapon(go, "shotgun", "shotgun_ammo", WeaponType.Ballistic, typeof(AutoFireShotgun), bullet) };
		var player = go.AddComponent<Player>();
		GameObject fx = Child(go, "LevelUpEffect");
		player.effectsController = fx.AddComponent<ParticleEffectsController>();
		player.effectsController.levelUpEffects = new[] { fx.AddComponent<ParticleEmitter>() };
		player.effectsController.oneShot = true;
		player.effectsController.particlesToEmit = 20;
		go.AddComponent<PlayerMoveController>();
		go.SetActive(true);
		return player;
	}

	// a weapon node: its gun fires ahead at chest height (a bullet weapon casting for its hits), and the node's trigger
	// starts and stops the gun with the fire pad
	Armory.Weapon Weapon(GameObject player, string name, string ammoGood, WeaponType type, System.Type gunType, GameObject bullet)
	{
		GameObject node = Child(player, name);
		GameObject gun = Child(node, "Gun");
		gun.transform.localPosition = new Vector3(0f, 1f, 0.6f);
		int ignore = 1 << LayerMask.NameToLayer("Player");
		if (gunType == typeof(AutoFireSingleBullet)) gun.AddComponent<PerFrameRaycast>().layersToIgnore = ignore;
		var fire = (AutoFire)gun.AddComponent(gunType);
		if (fire is AutoFireShotgun)
		{
			var refs = new Transform[4];
			for (int i = 0; i < 4; i++)
			{
				refs[i] = Child(gun, "Spread" + i).transform;
				refs[i].localRotation = Quaternion.Euler(0f, new[] { -15f, 15f, -30f, 30f }[i], 0f);
			}
			((AutoFireShotgun)fire).fireDirectionRefs = refs;
		}
		fire.weaponType = type;
		fire.bulletPrefab = bullet;
		fire.muzzleFlashFront = Child(gun, "MuzzleFlash");
		gun.AddComponent<LineRenderer>();
		var scope = gun.AddComponent<LaserScope>();
		scope.layersToIgnore = ignore;
		scope.pointer = Child(gun, "Pointer");
		scope.pointer.AddComponent<MeshRenderer>();
		var trigger = node.AddComponent<TriggerOnMouseOrJoystick>();
		trigger.mouseDownSignals.receivers = new[] { new ReceiverItem { receiver = gun, action = "OnStartFire" } };
		trigger.mouseUpSignals.receivers = new[] { new ReceiverItem { receiver = gun, action = "OnStopFire" } };
		return new Armory.Weapon { name = name, nodeOnPlayer = node.transform, ammoGoodId = ammoGood, infiniteAmmo = ammoGood == "" };
	}

	// a finger on a pad, at the given offset (-1..1) from its centre
	protected static void Touch(int finger, Joystick pad, float x, float y)
	{
		Rect r = pad.guiTexture.pixelInset;
		Host.Touch(finger, new Vector2(r.x + r.width * 0.5f * (1f + x), r.y + r.height * 0.5f * (1f + y)));
	}

	// J16: the move pad walks the player where it points on screen, the fire pad turns him, and the camera follows with its lead
	[Fact]
	public void ThumbpadsWalkAndTurnThePlayerAndTheCameraFollows()
	{
		Assert.True(Boot());
		Transform cam = Camera.main.transform;
		cam.position = new Vector3(0f, 10f, -6f);
		cam.rotation = Quaternion.Euler(60f, 0f, 0f);
		Transform me = MakePlayer().transform;

		Touch(1, movePad, 0f, 0.8f);
		Host.RunFor(1f);
		Assert.InRange(me.position.z, 3.8f, 4.1f);
		Assert.InRange(me.position.x, -0.01f, 0.01f);
		Assert.InRange(cam.position.z - me.position.z, -5.2f, -4.4f);

		Touch(2, firePad, 0.9f, 0f);
		Host.RunFor(1f);
		Assert.True(Vector3.Dot(me.forward, Vector3.right) > 0.99f);
		Host.Lift(1);
		Host.Lift(2);
		Host.RunFor(1f);
		Vector3 resting = me.position;
		Host.RunFor(0.5f);
		Assert.Equal(resting, me.position);
		Assert.True(Vector3.Distance(cam.position, resting + new Vector3(0f, 10f, -6f)) < 0.01f);
		Assert.Empty(errors);
	}

	// an explosion's shake (ShakeNow with its position, as barrels and grenades send it to the main camera) moves the camera
	// only when it is within reach and only for the shake time, a scaled one for longer; the follow brings the camera back
	[Fact]
	public void AnExplosionInReachShakesTheFollowingCameraForItsTime()
	{
		Assert.True(Boot());
		Transform cam = Camera.main.transform;
		cam.position = new Vector3(0f, 10f, -6f);
		cam.rotation = Quaternion.Euler(60f, 0f, 0f);
		var shake = cam.gameObject.AddComponent<CameraShake>();
		shake.shakeTime = 0.5f;
		shake.shakeDistance = 0.2f;
		MakePlayer();
		Host.Frame();
		Vector3 rest = cam.position;

		Camera.main.SendMessage("ShakeNow", new Vector3(0f, 0f, 30f), SendMessageOptions.DontRequireReceiver);
		Host.RunFrames(5);
		Assert.Equal(rest, cam.position);
		Camera.main.SendMessage("ShakeNow", new Vector3(0f, 5f, -3f), SendMessageOptions.DontRequireReceiver);
		Host.RunFrames(5);
		Assert.NotEqual(rest, cam.position);
		Host.RunFor(1f);
		Assert.True(Vector3.Distance(cam.position, rest) < 0.01f);

		Camera.main.SendMessage("ShakeNowScaled", 3f, SendMessageOptions.DontRequireReceiver);
		Host.RunFor(1f);
		Vector3 shaken = cam.position;
		Host.Frame();
		Assert.NotEqual(shaken, cam.position);
		Assert.Empty(errors);
	}

	// a second display gives the camera follow its own smoothing and lead, and the player's come back when it goes
	[Fact]
	public void ASecondDisplaySwapsTheCameraFollowSettings()
	{
		Assert.True(Boot());
		Make("SecondaryDisplayManager", typeof(SecondaryDisplayManager));
		Player player = MakePlayer();
		var tv = player.gameObject.AddComponent<SecondaryDisplayPlayerMovementModifier>();
		tv.cameraSmoothing = 0.5f;
		tv.cameraPreview = 4f;
		tv.cameraPreviewBias = 1f;
		var follow = player.GetComponent<PlayerMoveController>();

		Host.ConnectDisplay(1920, 1080);
		Host.RunFor(1.1f);
		Assert.Equal(new[] { 0.5f, 4f, 1f }, new[] { follow.cameraSmoothing, follow.cameraPreview, follow.cameraPreviewBias });
		Host.DisconnectDisplay();
		Host.RunFor(1.1f);
		Assert.Equal(new[] { 0.1f, 2f, 0.5f }, new[] { follow.cameraSmoothing, follow.cameraPreview, follow.cameraPreviewBias });
		Assert.Empty(errors);
	}

	// the pan camera moves while its Left button is held and lifts the fog; a construction camera keeps out of play
	[Fact]
	public void ThePanCameraMovesOnItsButtonAndTheConstructionCameraStaysOff()
	{
		var fog = Make("FogOfWar", typeof(FogOfWar)).GetComponent<FogOfWar>();
		var pan = Make("PanCamera", typeof(Camera), typeof(RTSCameraPan));
		var construction = Make("ConstructionCamera", typeof(ConstructionCamera));
		Host.Frame();

		Host.PressButton("Left");
		Host.Frame();
		Assert.Equal(-0.25f, pan.transform.position.x);
		Assert.True(fog.ClearAll);
		Host.Frame();
		Assert.Equal(-0.25f, pan.transform.position.x);
		Assert.False(construction.GetComponent<ConstructionCamera>().enabled);
		Assert.False(construction.camera.enabled);
		Assert.Empty(errors);
	}

	// a target in front of the player: its collider's surface has a hit sound in the scene's impact manager
	protected Stats MakeEnemy(Vector3 position)
	{
		var enemy = Make("Enemy", typeof(CapsuleCollider), typeof(Stats));
		enemy.tag = "Enemy";
		enemy.layer = LayerMask.NameToLayer("Enemy");
		enemy.transform.position = position;
		var body = (CapsuleCollider)enemy.collider;
		body.center = new Vector3(0f, 1f, 0f);
		body.sharedMaterial = new PhysicMaterial("flesh");
		var impacts = Make("MaterialImpactManager").AddComponent<MaterialImpactManager>();
		impacts.materials = new[] { new MaterialImpactManager.MaterialImpact { physicMaterial = body.sharedMaterial, bulletHitSound = new AudioClip { name = "splat" } } };
		impacts.defaultBulletHitSound = new AudioClip { name = "ricochet" };
		return enemy.GetComponent<Stats>();
	}

	static int Sounds(string clip)
	{
		int n = 0;
		foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>()) if (s.clip != null && s.clip.name == clip) n++;
		return n;
	}

	// J17: holding fire empties the rifle into the enemy with energy damage and the surface's hit sound, then the
	// armory falls back to the endless pistol, which goes on firing ballistic rounds while the finger stays down
	[Fact]
	public void HoldingFireShootsTheRifleDryThenThePistolTakesOver()
	{
		Assert.True(Boot());
		VirtualGoodsManager.instance.FindGoodByName("rapidfire_ammo").quantity = 3;
		Stats enemy = MakeEnemy(new Vector3(0f, 0f, 6f));
		enemy.energyWeaponM = 2f;
		MakePlayer(1);
		Assert.False(armory.CurrentWeapon.laserScope.enabled);
		Assert.Equal(1, armory.CurrentWeaponIndex);
		Assert.Equal(3, armory.CurrentWeapon.CurrentAmmoAmount);

		Touch(1, firePad, 0f, 0.5f);
		Assert.True(Host.RunUntil(() => armory.CurrentWeaponIndex == 0, 2f));
		Assert.Equal(0, armory.weapons[1].CurrentAmmoAmount);
		Assert.Equal(100f - 3 * 6f, enemy.health);
		Assert.Equal(3, Sounds("splat"));
		Host.RunFor(0.5f);
		Assert.True(enemy.health < 82f);
		Assert.Equal(0f, (82f - enemy.health) % 3f, 3);
		Assert.Equal(-1, armory.CurrentWeapon.CurrentAmmoAmount);
		Assert.Empty(errors);
	}

	// Check of the weapon index: a chosen weapon without ammo (here the saved one at the start) gives way to the next lower
	// one that has some, the walk ending at the endless pistol at index 0 at the latest
	[Fact]
	public void AnEmptyChosenWeaponGivesWayToTheNextLowerWithAmmo()
	{
		Assert.True(Boot());
		VirtualGoodsManager.instance.FindGoodByName("rapidfire_ammo").quantity = 10;
		MakePlayer(3);
		Assert.Equal(1, armory.CurrentWeaponIndex);
		Assert.True(armory.weapons[1].nodeOnPlayer.gameObject.activeSelf);
		Assert.False(armory.weapons[3].nodeOnPlayer.gameObject.activeSelf);

		armory.weapons[1].CurrentAmmoAmount = 0;
		armory.SelectWeapon(2, false);
		Assert.Equal(0, armory.CurrentWeaponIndex);
		Assert.Empty(errors);
	}

	// a first weapon with a count of its own (not endless) that runs dry gives way downward, round to the last weapons, to
	// the one with ammo; chosen again while empty it does the same
	[Fact]
	public void AnEmptyFirstWeaponGivesWayRoundToTheLastWithAmmo()
	{
		Assert.True(Boot());
		VirtualGoodsManager.instance.FindGoodByName("rapidfire_ammo").quantity = 10;
		MakeEnemy(new Vector3(0f, 0f, 6f));
		MakePlayer();
		armory.weapons[0].CurrentAmmoAmount = 2;

		Touch(1, firePad, 0f, 0.5f);
		Assert.True(Host.RunUntil(() => armory.CurrentWeaponIndex == 1, 2f));
		Assert.Equal(0, armory.weapons[0].CurrentAmmoAmount);
		Host.Lift(1);
		armory.SelectWeapon(0, false);
		Assert.Equal(1, armory.CurrentWeaponIndex);
		Assert.Empty(errors);
	}

	// online (a room of the arena, its player settings): the player's own armory, and an ammo pickup for its endless pistol
	// selects the pistol and leaves it endless
	[Fact]
	public void AnOnlinePickupForTheEndlessPistolLeavesItEndless()
	{
		Assert.True(Boot());
		PhotonNetwork.ConnectUsingSettings("1");
		PhotonNetwork.CreateRoom("arena", true, true, 2, null, null);
		GameObject settings = Asleep("Player Settings");
		settings.AddComponent<PlayerSettingsManagerMP>().textures = new[] { new Texture2D(4, 4) };
		settings.SetActive(true);
		GameObject go = Asleep("Player", typeof(PhotonView));
		armory = go.AddComponent<Armory>();
		armory.weapons = new[] {
			Weapon(go, "pistol", "", WeaponType.Ballistic, typeof(AutoFireSingleBullet), null),
			Weapon(go, "rapidfire", "rapidfire_ammo", WeaponType.Energy, typeof(AutoFireSingleBullet), null) };
		go.SetActive(true);
		Assert.Equal(1, armory.CurrentWeaponIndex);

		Assert.True(armory.AddAmmo("pistol", 50));
		Assert.Equal(0, armory.CurrentWeaponIndex);
		Assert.Equal(-1, armory.CurrentWeapon.CurrentAmmoAmount);
		Assert.Empty(errors);
	}

	// the laser sight bought in the store is on for every weapon, its pointer on what the weapon would hit
	[Fact]
	public void AnOwnedLaserSightPointsAtTheTarget()
	{
		Assert.True(Boot());
		VirtualGoodsManager.instance.FindGoodByName("lasersight").quantity = 1;
		MakeEnemy(new Vector3(0f, 0f, 6f));
		MakePlayer();
		Host.Frame();

		LaserScope scope = armory.CurrentWeapon.laserScope;
		Assert.True(scope.enabled);
		Assert.True(armory.CurrentWeapon.laserScopeRenderer.enabled);
		Assert.True(scope.pointer.renderer.enabled);
		Assert.True(Vector3.Distance(scope.pointer.transform.position, new Vector3(0f, 1f, 5.5f)) < 0.01f);
		Assert.Empty(errors);
	}

	// the mission HUD's player panel, its widgets as the scene holds them, with a weapon button and ammo label a weapon
	protected HUDController MakeHud()
	{
		GameObject go = Asleep("HUD");
		var hud = go.AddComponent<HUDController>();
		foreach (System.Reflection.FieldInfo f in typeof(HUDController).GetFields())
		{
			if (f.GetValue(hud) == null && (f.FieldType == typeof(UILabel) || f.FieldType == typeof(UIButton) || f.FieldType == typeof(UISlider) || f.FieldType == typeof(UISlicedSprite)))
			{
				f.SetValue(hud, Child(go, f.Name).AddComponent(f.FieldType));
			}
		}
		hud.healthKitProductId = "health_kit";
		hud.armorKitProductId = "armor_kit";
		hud.stimKitProductId = "stim_kit";
		hud.armoryButtons = new UIButton[4];
		hud.armoryAmmoLabels = new UILabel[4];
		for (int i = 0; i < 4; i++)
		{
			hud.armoryButtons[i] = Child<UIButton>(go, "WeaponButton" + i);
			hud.armoryAmmoLabels[i] = Child<UILabel>(go, "AmmoLabel" + i);
		}
		go.SetActive(true);
		return hud;
	}

	// J17: walking over an ammo pickup loads the rifle and selects it; the HUD's cycle button goes round the weapons that have
	// ammo (past the empty plasma rifle and shotgun to the pistol) and back
	[Fact]
	public void AnAmmoPickupArmsTheRifleAndTheCycleButtonGoesRoundTheWeapons()
	{
		Assert.True(Boot());
		Player player = MakePlayer();
		HUDController hud = MakeHud();
		var cycle = Make("CycleWeapon", typeof(BoxCollider), typeof(UIButton)).AddComponent<ButtonCycleWeapon>();
		cycle.hudController = hud;
		var pickup = Make("RifleAmmo", typeof(SphereCollider), typeof(ArmoryItem));
		pickup.collider.isTrigger = true;
		pickup.transform.position = new Vector3(0f, 0f, 3f);
		var item = pickup.GetComponent<ArmoryItem>();
		item.weaponName = "rapidfire";
		item.ammo = 25;
		item.audioClip = new AudioClip { name = "pickup" };
		Host.Frame();
		Assert.Equal(0, armory.CurrentWeaponIndex);

		player.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 3f));
		Host.RunFrames(2);
		Assert.False(pickup.activeSelf);
		Assert.Equal(1, armory.CurrentWeaponIndex);
		Assert.Equal(25, armory.CurrentWeapon.CurrentAmmoAmount);
		Assert.Equal(1, Sounds("pickup"));
		Assert.Equal("25", hud.armoryAmmoLabels[1].text);

		cycle.SendMessage("OnPress", true);
		Assert.Equal(0, armory.CurrentWeaponIndex);
		Assert.True(hud.armoryButtons[0].gameObject.activeSelf);
		Assert.False(hud.armoryButtons[1].gameObject.activeSelf);
		cycle.SendMessage("OnPress", true);
		Assert.Equal(1, armory.CurrentWeaponIndex);
		Assert.Empty(errors);
	}

	// an Enemy whose death (its Stats' die signals, as the scene sets them) reports the kill and spawns its head
	protected Enemy MakeEnemyWithHead(Vector3 position, int baseXP)
	{
		GameObject headPrefab = Host.Prefab("Head");
		headPrefab.AddComponent<SphereCollider>();
		headPrefab.AddComponent<Rigidbody>();
		headPrefab.AddComponent<Head>().forceFactor = 0f;
		GameObject go = Asleep("Zombie");
		go.transform.position = position;
		go.layer = LayerMask.NameToLayer("Enemy");
		go.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
		var enemy = go.AddComponent<Enemy>();
		enemy.baseXP = baseXP;
		var spawner = go.AddComponent<HeadSpawner>();
		spawner.headPrefab = headPrefab;
		spawner.whereToSpawn = Child(go, "Neck").transform;
		spawner.whereToSpawn.localPosition = new Vector3(0f, 1.8f, 0f);
		go.GetComponent<Stats>().dieSignals.receivers = new[] { new ReceiverItem { receiver = go, action = "Killed" }, new ReceiverItem { receiver = go, action = "SpawnHead" } };
		go.SetActive(true);
		return enemy;
	}

	// J20: shooting a zombie dead gives its XP scaled by the difficulty, which levels the player up (more health and armor,
	// healed, the effect plays); its head, walked into, gives XP and a head
	[Fact]
	public void AKillLevelsThePlayerUpAndItsHeadGivesXPAndAHead()
	{
		Assert.True(Boot());
		Player player = MakePlayer();
		stats.health = 40f;
		Enemy zombie = MakeEnemyWithHead(new Vector3(0f, 0f, 4f), 200);
		Stats zombieStats = zombie.GetComponent<Stats>();
		zombieStats.health = zombieStats.maxHealth = 6f;

		Touch(1, firePad, 0f, 0.5f);
		Assert.True(Host.RunUntil(() => player.Level == 2, 2f));
		Host.Lift(1);
		Assert.Equal(200 * 3 / 4 - 100, player.XP);
		Assert.Equal(102f, stats.maxHealth);
		Assert.Equal(102f, stats.health);
		Assert.Equal(101f, stats.maxArmor);
		Assert.Equal(20, player.effectsController.levelUpEffects[0].particleCount);
		Host.Frame();
		Head head = Object.FindObjectOfType<Head>();
		Assert.NotNull(head);

		player.GetComponent<CharacterController>().Move(head.transform.position - player.transform.position - Vector3.up);
		Host.RunFrames(2);
		Assert.False(head.gameObject.activeSelf);
		Assert.Equal(1, player.Heads);
		Assert.Equal(50 + 150, player.XP);
		Assert.Empty(errors);
	}

	// a head nobody picks up goes back to the pool after its lifetime, and the zombie's next head is that same one
	[Fact]
	public void AnUntouchedHeadIsRecycledAfterItsLifetime()
	{
		Assert.True(Boot());
		MakePlayer();
		Enemy zombie = MakeEnemyWithHead(new Vector3(10f, 0f, 0f), 10);

		zombie.SendMessage("SpawnHead");
		Head head = Object.FindObjectOfType<Head>();
		Host.RunFor(4.9f);
		Assert.True(head.gameObject.activeSelf);
		Host.RunFor(0.2f);
		Assert.False(head.gameObject.activeSelf);
		zombie.SendMessage("SpawnHead");
		Assert.True(head.gameObject.activeSelf);
		Assert.Equal(10, head.XP);
		Assert.Empty(errors);
	}

	// a trigger volume of the level
	protected static GameObject MakeZone(string name, Vector3 position, params System.Type[] components)
	{
		var go = Make(name, typeof(BoxCollider));
		go.collider.isTrigger = true;
		((BoxCollider)go.collider).size = new Vector3(4f, 4f, 4f);
		go.transform.position = position;
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	// J18: in a toxic cloud the armor soaks up the first hit (its sound plays), then each second's chemical damage takes
	// health until the player dies; his die signal sends him back to the checkpoint and brings every Stats back to full health
	[Fact]
	public void AToxicCloudKillsThePlayerAndHeRespawnsAtTheCheckpoint()
	{
		Assert.True(Boot());
		Player player = MakePlayer();
		var checkpoint = Make("Checkpoint").transform;
		checkpoint.position = new Vector3(0f, 0f, -3f);
		player.gameObject.AddComponent<SpawnAtCheckpoint>().checkpoint = checkpoint;
		stats.dieSignals.receivers = new[] { new ReceiverItem { receiver = player.gameObject, action = "OnSignal", delay = 1f } };
		Stats deadEnemy = MakeEnemy(new Vector3(10f, 0f, 0f));
		deadEnemy.health = 0f;
		deadEnemy.isDead = true;
		var cloud = MakeZone("ToxicCloud", new Vector3(0f, 0f, 6f), typeof(AudioSource), typeof(AreaDamage)).GetComponent<AreaDamage>();
		cloud.damage = 30f;
		cloud.audioSource = cloud.audio;
		cloud.audio.clip = new AudioClip { name = "cough" };
		bool died = false;
		stats.OnDied += s => died = true;
		Host.Frame();

		player.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 6f));
		Host.RunFrames(2);
		Assert.Equal(0f, stats.armor);
		Assert.Equal(95f, stats.health);
		Assert.True(stats.armorSound.audio.isPlaying);
		Assert.True(cloud.audio.isPlaying);
		Host.RunFor(3.2f);
		Assert.Equal(5f, stats.health, 3);
		Assert.False(died);
		Host.RunFor(1f);
		Assert.True(died);
		Assert.True(stats.isDead);
		Assert.Equal(new Vector3(0f, 0f, 6f), player.transform.position);

		Host.RunFor(1f);
		Assert.Equal(checkpoint.position, player.transform.position);
		Assert.False(stats.isDead);
		Assert.Equal(100f, stats.health);
		Assert.False(deadEnemy.isDead);
		Assert.Equal(100f, deadEnemy.health);
		Assert.Empty(errors);
	}

	// J19: a health kit walked over is the player's; the HUD's kit button, pressed, heals him with it, shows the count
	// going down and disables itself once none is left
	[Fact]
	public void APickedUpHealthKitIsUsedFromItsButtonWhichThenDisables()
	{
		Assert.True(Boot());
		Player player = MakePlayer();
		stats.health = 40f;
		HUDController hud = MakeHud();
		var use = hud.healthKitButton.gameObject.AddComponent<ButtonUseVitalityKit>();
		use.type = VitalityKitType.Health;
		use.quantityButton = hud.healthKitButton;
		use.quantityLabel = hud.healthKitQuantityLabel;
		var kit = MakeZone("HealthKit", new Vector3(0f, 0f, 3f), typeof(InventoryItem)).GetComponent<InventoryItem>();
		kit.itemId = "health_kit";
		Host.Frame();
		Assert.False(hud.healthKitButton.isEnabled);

		player.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 3f));
		Host.RunFrames(2);
		Assert.False(kit.gameObject.activeSelf);
		Assert.Equal(1, player.HealthKitQuantity);
		Assert.True(hud.healthKitButton.isEnabled);
		Assert.Equal("001", hud.healthKitQuantityLabel.text);

		use.SendMessage("OnPress", true);
		Assert.Equal(90f, stats.health);
		Assert.Equal("90/100", hud.healthValueLabel.text);
		Assert.Equal(0, player.HealthKitQuantity);
		Assert.Equal("000", hud.healthKitQuantityLabel.text);
		Host.RunFor(0.5f);
		Assert.False(hud.healthKitButton.isEnabled);
		Assert.Empty(errors);
	}

	// the plasma rifle's bolts fly to the enemy, hurt it with the weapon's type and play the sound of the surface they hit
	[Fact]
	public void PlasmaBoltsHurtWhatTheyHitWithItsSurfaceSound()
	{
		Assert.True(Boot());
		VirtualGoodsManager.instance.FindGoodByName("plasmarifle_ammo").quantity = 5;
		Stats enemy = MakeEnemy(new Vector3(0f, 0f, 6f));
		enemy.energyWeaponM = 2f;
		MakePlayer(2);

		Touch(1, firePad, 0f, 0.5f);
		Assert.True(Host.RunUntil(() => armory.CurrentWeapon.CurrentAmmoAmount == 3, 2f));
		Host.Lift(1);
		Host.RunFor(1f);
		Assert.Equal(100f - 2 * 6f, enemy.health);
		Assert.Equal(2, Sounds("splat"));
		Assert.Null(Object.FindObjectOfType<RealBullet>());
		Assert.Empty(errors);
	}

	// online a bolt that hits is hidden at once and goes no further: the wall behind the first sounds no hit; its owner
	// removes it after the wait
	[Fact]
	public void AnOnlineBoltThatHitsGoesNoFurther()
	{
		Assert.True(Boot());
		Make("MaterialImpactManager").AddComponent<MaterialImpactManager>().defaultBulletHitSound = new AudioClip { name = "ricochet" };
		for (int i = 0; i < 2; i++) Make("Wall", typeof(BoxCollider)).transform.position = new Vector3(0f, 1f, 3f + 2f * i);
		GameObject prefab = Host.Prefab("Bolt");
		prefab.AddComponent<PhotonView>();
		prefab.AddComponent<SphereCollider>().isTrigger = true;
		prefab.AddComponent<Rigidbody>().useGravity = false;
		var flight = prefab.AddComponent<RealBullet>();
		flight.speed = 20f;
		flight.lifeTime = 4f;
		flight.renderers = new Renderer[] { prefab.AddComponent<MeshRenderer>() };
		PhotonNetwork.ConnectUsingSettings("1");
		PhotonNetwork.CreateRoom("arena", true, true, 2, null, null);

		GameObject bolt = PhotonNetwork.Instantiate("Bolt", new Vector3(0f, 1f, 0f), Quaternion.identity, 0, new object[] { 1 });
		Host.RunFor(0.5f);
		Assert.Equal(1, Sounds("ricochet"));
		Assert.False(bolt.renderer.enabled);
		Host.RunFor(2f);
		Assert.True(bolt == null);
		Assert.Empty(errors);
	}

	// a shell hurts by range: a close target takes the full damage, one at mid range a third, a far one a fifth
	[Fact]
	public void AShotgunShellHurtsLessTheFurtherTheTarget()
	{
		Assert.True(Boot());
		VirtualGoodsManager.instance.FindGoodByName("shotgun_ammo").quantity = 3;
		Stats enemy = MakeEnemy(Vector3.zero);
		MakePlayer(3);
		float[] distance = { 1.4f, 6f, 20f }, share = { 1f, 1f / 3f, 1f / 5f };

		Touch(1, firePad, 0f, 0.5f);
		for (int shell = 0; shell < 3; shell++)
		{
			enemy.transform.position = new Vector3(0f, 0f, distance[shell]);
			float health = enemy.health;
			Assert.True(Host.RunUntil(() => armory.weapons[3].CurrentAmmoAmount == 2 - shell, 1f));
			Assert.Equal(3f * share[shell], health - enemy.health, 3);
		}
		Assert.Equal(0, armory.CurrentWeaponIndex);
		Assert.Equal(3, Sounds("splat"));
		Assert.Empty(errors);
	}

	// kits the player found go before the store's; a stim kit makes him invincible for its time (no second one meanwhile);
	// an armor kit fills armor up to its max
	[Fact]
	public void FoundKitsGoFirstAndAStimLastsItsTime()
	{
		Assert.True(Boot());
		VirtualGood storeStims = VirtualGoodsManager.instance.FindGoodByName("stim_kit");
		storeStims.quantity = 1;
		VirtualGoodsManager.instance.FindGoodByName("armor_kit").quantity = 1;
		Player player = MakePlayer();
		player.AddStimKit(1);
		Host.Frame();

		player.UseKit(VitalityKitType.Stim);
		Assert.Equal(1, storeStims.quantity);
		Assert.True(stats.IsInvincible);
		Assert.True(stats.invincibleField.gameObject.activeSelf);
		player.UseKit(VitalityKitType.Stim);
		Assert.Equal(1, player.StimKitQuantity);
		Assert.False(stats.OnDamage(500f, Vector3.forward, WeaponType.Explosive));
		Assert.Equal(100f, stats.health);
		Host.RunFor(10.1f);
		Assert.False(stats.IsInvincible);
		Assert.False(stats.invincibleField.gameObject.activeSelf);
		player.UseKit(VitalityKitType.Stim);
		Assert.Equal(0, storeStims.quantity);

		player.UseKit(VitalityKitType.Armor);
		Assert.Equal(100f, stats.armor);
		Assert.Equal(0, player.ArmorKitQuantity);
		Assert.Empty(errors);
	}

	// a hurt Stats that regenerates heals back from 3 s after its last hit, every time it is hurt, and not once it is dead;
	// its health bar, shown by the hit (the damage signal the scene sets), goes when it is whole again
	[Fact]
	public void AHurtStatsRegeneratesEveryTimeButNotWhenDead()
	{
		Assert.True(Boot());
		Stats robot = MakeEnemy(Vector3.zero);
		HealthBar bar = robot.gameObject.AddComponent<HealthBar>();
		robot.regenerateHealth = true;
		robot.healthRegenerateSpeed = 10f;
		robot.damageSignals.receivers = new[] { new ReceiverItem { receiver = robot.gameObject, action = "ShotByPlayer" } };
		Host.Frame();

		for (int hit = 0; hit < 2; hit++)
		{
			robot.OnDamage(30f, Vector3.forward, WeaponType.Ballistic);
			Host.Frame();
			Assert.True(bar.enabled);
			Host.RunFor(2.5f);
			Assert.Equal(70f, robot.health);
			Host.RunFor(3.5f);
			Assert.Equal(100f, robot.health);
			Assert.False(bar.enabled);
		}
		robot.OnDamage(200f, Vector3.forward, WeaponType.Ballistic);
		Host.RunFor(6f);
		Assert.True(robot.isDead);
		Assert.Equal(0f, robot.health);
		Assert.Empty(errors);
	}

	// the death trap hurts the single-player hero (no network view on him) every tick while he stays in it, and stops when he leaves
	[Fact]
	public void TheDeathTrapHurtsEachTickWhileThePlayerStaysIn()
	{
		Assert.True(Boot());
		Player player = MakePlayer();
		MakeZone("AcidPool", new Vector3(0f, 0f, 6f), typeof(TriggerPlayerDeathTrapDOT));
		Host.Frame();
		var body = player.GetComponent<CharacterController>();

		body.Move(new Vector3(0f, 0f, 6f));
		Host.RunFor(2.1f);
		Assert.Equal(0f, stats.armor);
		Assert.Equal(65f, stats.health);
		body.Move(new Vector3(0f, 0f, -6f));
		Host.RunFor(2f);
		Assert.Equal(65f, stats.health);
		Assert.Empty(errors);
	}

	// the death trap keeps each one inside apart: a player who steps out and back within a tick is hurt once a tick, and
	// an enemy standing in it goes on being hurt after the player has left
	[Fact]
	public void TheDeathTrapHurtsEachOneInsideOnceATick()
	{
		Assert.True(Boot());
		Player player = MakePlayer();
		Stats enemy = MakeEnemy(new Vector3(1.5f, 0f, 6f));
		enemy.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		MakeZone("AcidPool", new Vector3(0f, 0f, 6f), typeof(TriggerPlayerDeathTrapDOT));

		Walk(player.gameObject, new Vector3(0f, 0f, 6f));
		Host.RunFor(0.5f);
		Walk(player.gameObject, Vector3.zero);
		Walk(player.gameObject, new Vector3(0f, 0f, 6f));
		Host.RunFor(1.1f);
		Assert.Equal(65f, stats.health);
		Walk(player.gameObject, Vector3.zero);
		Host.RunFor(1.5f);
		Assert.Equal(65f, stats.health);
		Assert.Equal(20f, enemy.health);
		Assert.Empty(errors);
	}
}
