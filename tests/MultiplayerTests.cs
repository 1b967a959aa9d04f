using System.Linq;
using UnityEngine;
using Xunit;

public class MultiplayerTests : GameTest
{
	MenuController menu;
	Lobby lobby;
	ButtonMultiplayer multiplayerButton;
	ArenaManager arena;
	HUDControllerMP hud;

	// J37: the menu's multiplayer button opens the lobby, whose "new game" row creates a room with the round settings;
	// the menu shows its loading indicator and the first arena of the rotation loads
	[Fact]
	public void CreatingAGameInTheLobbyLoadsTheArena()
	{
		Assert.True(Boot());
		BuildMenu();
		lobby.maxKills = 10;
		Press(multiplayerButton);
		Assert.True(Host.RunUntil(() => GameObject.Find("new game") != null, 5f));
		LobbyRoomItem row = GameObject.Find("new game").GetComponent<LobbyRoomItem>();
		Assert.Equal("10 KILLS OR 5 MINUTES", row.descriptionLabel.text);
		Assert.True(row.button.collider.enabled);

		Press(row.button);
		Assert.True(Host.RunUntil(() => menu.loadingLabel.text == "LOADING", 2f));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "mp-corridor", 5f));
		Assert.Equal(10, PhotonNetwork.room.customProperties["k"]);
		Assert.Equal(LevelNames.Underground, ((LevelNames[])PhotonNetwork.room.customProperties["r"])[1]);
		Assert.Empty(errors);
	}

	// J38: a rival joins the arena; the master counts down and starts the round, the clock runs, the local player's
	// shot carries his view id to the rival's client, whose reports of the rival's deaths count toward the kill limit;
	// at the limit the kill table comes up and the master loads the next map of the rotation
	[Fact]
	public void DeathmatchRoundRunsFromTheRivalsJoinToTheKillLimit()
	{
		EnterArena();
		BuildArena();
		Host.RunFrames(2);
		GameObject me = arena.LocalPlayerGameObject;
		Assert.Equal(PhotonNetwork.playerName, me.transform.parent.name);
		Assert.Equal(10f, Mathf.Abs(me.transform.position.x));
		Assert.Equal("100/100", hud.healthValueLabel.text);
		Assert.Equal("25/100", hud.armorValueLabel.text);
		Assert.Equal("0/2", hud.killsLabel.text);
		Assert.Equal("100", hud.armoryAmmoLabels[1].text);

		GameObject rival = RivalJoins(me.transform.position + Vector3.forward * 5f);
		Assert.True(Host.RunUntil(() => hud.splatHUD.splatLabel.text == "STARTS IN 5 SECONDS!", 6f));
		Assert.True(Host.RunUntil(() => hud.splatHUD.splatLabel.text == "FIGHT!", 6f));
		Assert.True(Host.RunUntil(() => hud.clockLabel.text == "4:59", 4f));

		me.transform.FindChild("rapidfire").SendMessage("OnStartFire");
		Host.RunFrames(3);
		me.transform.FindChild("rapidfire").SendMessage("OnStopFire");
		SentRpc shot = PhotonNetwork.sent.Last(r => r.methodName == "DoNetworkDamage");
		int shooter = (int)shot.parameters[3];
		Assert.Equal(me.GetComponent<PhotonView>().viewID.ID, shooter);
		Assert.Equal(Color.white, rival.GetComponent<PlayerNameTag>().style.normal.textColor);
		rival.GetComponent<PhotonView>().RPC("RegisterDeathWithShooter", PhotonNetwork.player, shooter);
		Assert.Equal("1/2", hud.killsLabel.text);
		rival.GetComponent<PhotonView>().RPC("RegisterDeathWithShooter", PhotonNetwork.player, shooter);
		Assert.True(Host.RunUntil(() => { Host.PressButton("Continue"); return Application.loadedLevelName == "mp-underground"; }, 4f));

		// on the next map the round goes on at once, and its kill limit moves the rotation on by one map, though the kills go
		// on and a third player is still loading
		BuildArena();
		Host.RunFrames(2);
		rival = RivalJoins(Vector3.zero);
		PhotonNetwork.Join("Latecomer");
		Assert.True(Host.RunUntil(() => hud.clockLabel.text == "4:59", 4f));
		shooter = arena.LocalPlayerGameObject.GetComponent<PhotonView>().viewID.ID;
		rival.GetComponent<PhotonView>().RPC("RegisterDeathWithShooter", PhotonNetwork.player, shooter);
		rival.GetComponent<PhotonView>().RPC("RegisterDeathWithShooter", PhotonNetwork.player, shooter);
		rival.GetComponent<PhotonView>().RPC("RegisterDeathWithShooter", PhotonNetwork.player, shooter);
		Assert.True(Host.RunUntil(() => { Host.PressButton("Continue"); return Application.loadedLevelName != "mp-underground"; }, 4f));
		Assert.Equal("mp-serverfarm", Application.loadedLevelName);
		Assert.Empty(errors);
	}

	// J39: the master spawns the kits as scene objects and hides them until their first delay at the round's start; a
	// kit and an ammo pickup give the player health and ammo, hide on every client (a hidden kit stops bobbing) and
	// come back after their respawn time; the master switches the forcefields and tells the others
	[Fact]
	public void ArenaItemsGiveTheirEffectAndComeBack()
	{
		EnterArena();
		BuildArena();
		ItemPrefabSpawner[] spawners = BuildItems();
		Host.RunFrames(2);
		GameObject me = arena.LocalPlayerGameObject;
		var kit = (InventoryItemMP)Object.FindObjectsOfType(typeof(InventoryItemMP)).First(i => ((InventoryItemMP)i).itemId == "health_kit");
		Assert.Null(PhotonView.Get(kit).owner);
		Assert.Equal(spawners[0].transform.position.x, kit.transform.position.x);

		GameObject rival = RivalJoins(me.transform.position + Vector3.forward * 5f);
		Assert.True(Host.RunUntil(() => ArenaManager.gameRunning && !kit.collider.enabled, 11f));
		Assert.True(Host.RunUntil(() => kit.collider.enabled, 2.1f));
		Host.RunFrames(2);
		Vector3 bob = kit.transform.position;
		Host.RunFrames(5);
		Assert.NotEqual(bob, kit.transform.position);
		Stats stats = me.GetComponent<Stats>();
		me.GetComponent<PhotonView>().RPC("DoNetworkDamage", PhotonNetwork.player, 50f, Vector3.forward, (int)WeaponType.Ballistic, rival.GetComponent<PhotonView>().viewID.ID);
		Assert.Equal(75f, stats.health);

		Walk(me, kit.transform.position);
		Assert.Equal(100f, stats.health);
		Assert.Equal("100/100", hud.healthValueLabel.text);
		Assert.False(kit.collider.enabled || kit.renderer.enabled || kit.light.enabled);
		Assert.Contains(PhotonNetwork.sent, r => r.methodName == "PickupItem" && r.view == PhotonView.Get(kit));
		bob = kit.transform.position;
		Host.RunFrames(5);
		Assert.Equal(bob, kit.transform.position);

		int ammo = me.GetComponent<Armory>().CurrentWeapon.CurrentAmmoAmount;
		var pickup = (ArmoryItemMP)Object.FindObjectOfType(typeof(ArmoryItemMP));
		Walk(me, pickup.transform.position);
		Assert.Equal(ammo + 50, me.GetComponent<Armory>().CurrentWeapon.CurrentAmmoAmount);
		Assert.False(pickup.collider.enabled);
		Assert.True(Host.RunUntil(() => kit.collider.enabled && kit.renderer.enabled && pickup.collider.enabled, 10f));

		GameObject[] fields = ((ForcefieldManager)Object.FindObjectOfType(typeof(ForcefieldManager))).forcefields;
		var flags = (bool[])PhotonNetwork.sent.Last(r => r.methodName == "RotateForcefieldsOverNetwork").parameters[0];
		Assert.Equal(flags, fields.Select(f => f.activeSelf).ToArray());
		// the item spawn manager keeps a kit of each kind for each of its spawners and hands it out where asked
		GameObject cached = ItemSpawnManager.instance.Spawn(ItemType.HealthKit, Vector3.one, spawners[0]);
		Assert.True(cached.activeSelf && cached.transform.position == Vector3.one);
		Assert.Empty(errors);
	}

	// the rival's client reports a deadly hit by the rival: the player dies, his HUD holds its vitals, and after the
	// respawn delay he is back at a spawn point with the starting health and armor on the HUD, shielded for a while
	[Fact]
	public void AKilledPlayerRespawnsShieldedAndHisHudFollowsAgain()
	{
		EnterArena();
		BuildArena();
		Host.RunFrames(2);
		GameObject me = arena.LocalPlayerGameObject;
		GameObject rival = RivalJoins(Vector3.forward * 5f);
		Assert.True(Host.RunUntil(() => ArenaManager.gameRunning, 6f));
		me.transform.position = Vector3.zero;
		int rivalId = rival.GetComponent<PhotonView>().viewID.ID;

		me.GetComponent<PhotonView>().RPC("DoNetworkDamage", PhotonNetwork.player, 130f, Vector3.forward, (int)WeaponType.Ballistic, rivalId);
		Assert.True(me.GetComponent<Stats>().isDead);
		Assert.Contains(PhotonNetwork.sent, r => r.methodName == "RegisterDeathWithShooter" && r.target.name == "Rival");
		Host.RunFor(3.1f);

		Stats stats = me.GetComponent<Stats>();
		Assert.False(stats.isDead);
		Assert.Equal(10f, Mathf.Abs(me.transform.position.x));
		Assert.Equal("100/100", hud.healthValueLabel.text);
		Assert.Equal("25/100", hud.armorValueLabel.text);
		Assert.True(stats.invincible);
		Assert.Equal(Color.red, me.transform.FindChild("Shield").renderer.material.GetColor("_TintColor"));
		Host.RunFor(3f);
		Assert.False(stats.invincible);
		Assert.Empty(errors);
	}

	// two rivals who come in together start one countdown, and when both respawn at once the master gives them spawn points
	// of their own
	[Fact]
	public void TwoRivalsComingInTogetherStartOneRoundAndSpawnApart()
	{
		EnterArena();
		BuildArena();
		Host.RunFrames(2);
		GameObject rival = RivalJoins(Vector3.forward * 5f);
		GameObject second = RivalJoins(Vector3.back * 5f, "Second");
		Assert.True(Host.RunUntil(() => hud.clockLabel.text == "4:59", 15f));
		Assert.Single(PhotonNetwork.sent, r => r.methodName == "StartGameOverNetwork");
		PhotonView spawns = PhotonView.Get(PlayerSpawnManagerMP.instance);
		spawns.RPC("SpawnPointRequest", PhotonNetwork.player, rival.GetComponent<PhotonView>().owner);
		spawns.RPC("SpawnPointRequest", PhotonNetwork.player, second.GetComponent<PhotonView>().owner);
		var points = PhotonNetwork.sent.Where(r => r.methodName == "SpawnPointReply").Select(r => r.parameters[0]);
		Assert.Equal(2, points.Distinct().Count());
		Assert.Empty(errors);
	}

	// a HUD gone before its player spawned (as when he leaves while the arena loads) takes no part in what follows
	[Fact]
	public void AHudGoneBeforeItsPlayerSpawnedStaysOutOfTheRound()
	{
		EnterArena();
		BuildArena();
		Object.DestroyImmediate(hud.gameObject);
		Host.RunFrames(2);
		RivalJoins(Vector3.forward * 5f);
		Assert.True(Host.RunUntil(() => ArenaManager.gameRunning, 12f));
		Host.RunFor(9f);
		Assert.Empty(errors);
	}

	// with no kill limit reached the master's clock ends the round: the kill table, then the next map
	[Fact]
	public void TheClockEndsARoundWithoutKills()
	{
		EnterArena(1);
		BuildArena();
		Host.RunFrames(2);
		RivalJoins(Vector3.forward * 5f);
		Assert.True(Host.RunUntil(() => hud.clockLabel.text == "0:59", 15f));
		Assert.True(Host.RunUntil(() => hud.clockLabel.text == "0:00", 61f));
		Assert.True(Host.RunUntil(() => { Host.PressButton("Continue"); return Application.loadedLevelName == "mp-underground"; }, 4f));
		Assert.Contains(PhotonNetwork.sent, r => r.methodName == "SyncKillsOverNetwork");
		Assert.Empty(errors);
	}

	// a stim kit raises the player's shield in its own colour and keeps hits off him until it wears off
	[Fact]
	public void AStimKitShieldsThePlayerUntilItWearsOff()
	{
		EnterArena();
		BuildArena();
		BuildItems();
		Host.RunFrames(2);
		GameObject me = arena.LocalPlayerGameObject;
		int rivalId = RivalJoins(Vector3.forward * 5f).GetComponent<PhotonView>().viewID.ID;
		var stim = (InventoryItemMP)Object.FindObjectsOfType(typeof(InventoryItemMP)).First(i => ((InventoryItemMP)i).itemId == "stim_kit");
		Assert.True(Host.RunUntil(() => ArenaManager.gameRunning && !stim.collider.enabled, 11f));
		Assert.True(Host.RunUntil(() => stim.collider.enabled, 2.1f));

		Walk(me, stim.transform.position);
		Transform shield = me.transform.FindChild("Shield");
		Assert.True(shield.gameObject.activeSelf);
		Assert.Equal(Color.blue, shield.renderer.material.GetColor("_TintColor"));
		me.GetComponent<PhotonView>().RPC("DoNetworkDamage", PhotonNetwork.player, 50f, Vector3.forward, (int)WeaponType.Ballistic, rivalId);
		Assert.Equal(25f, me.GetComponent<Stats>().armor);
		Host.RunFor(10f);
		me.GetComponent<PhotonView>().RPC("DoNetworkDamage", PhotonNetwork.player, 50f, Vector3.forward, (int)WeaponType.Ballistic, rivalId);
		Assert.Equal(75f, me.GetComponent<Stats>().health);
		Assert.Empty(errors);
	}

	// the HUD's buttons: the weapon button switches the HUD's weapon and tells the others, and the rival's choice switches
	// his copy here; pause and quit leave the room for the menu, whose lobby lists the room the rival is still in, and
	// joining it loads the arena the room is on
	[Fact]
	public void HudButtonsCycleTheWeaponAndQuitToTheLobby()
	{
		EnterArena();
		BuildArena();
		Host.RunFrames(2);
		GameObject rival = RivalJoins(Vector3.forward * 5f);
		Host.Frame();
		Assert.Null(rival.transform.FindChild("rapidfire").FindChild("LaserDot"));

		Press(GameObject.Find("Cycle Weapon").transform);
		Assert.True(hud.armoryButtons[0].gameObject.activeSelf);
		Assert.False(hud.armoryButtons[1].gameObject.activeSelf);
		Assert.Equal(0, PhotonNetwork.sent.Last(r => r.methodName == "UpdateSelectionOverNetwork").parameters[0]);
		rival.GetComponent<PhotonView>().RPC("UpdateSelectionOverNetwork", PhotonNetwork.player, 0);
		Assert.True(rival.transform.FindChild("pistol").gameObject.activeSelf);
		Assert.False(rival.transform.FindChild("rapidfire").gameObject.activeSelf);

		Press(GameObject.Find("Pause").transform);
		Assert.True(hud.IsPaused);
		Assert.False(hud.playerHUD.IsVisible);
		hud.SendMessage("OnMissionPauseFadedIn");	// the message the pause panel's fade-in tween ends with
		Press(hud.missionPauseHUD.menuButton);
		hud.SendMessage("OnMissionPauseFadedOut");	// and its fade-out
		Assert.True(hud.loadingHUD.IsVisible);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "menu", 2f));
		Assert.Null(PhotonNetwork.room);

		BuildMenu();
		Press(multiplayerButton);
		string game = PhotonNetwork.playerName + "'s game";
		Assert.True(Host.RunUntil(() => GameObject.Find(game) != null, 5f));
		LobbyRoomItem row = GameObject.Find(game).GetComponent<LobbyRoomItem>();
		Assert.Equal("1/8 PLAYERS", row.playerInfoLabel.text);
		Assert.Equal("JOIN", row.buttonLabel.text);
		Press(row.button);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "mp-corridor", 5f));
		Assert.Equal(2, PhotonNetwork.room.playerCount);
		Assert.Empty(errors);
	}

	// a dropped connection takes the player from a running round back to the menu; the next game he creates has no
	// round running until its players are in
	[Fact]
	public void AfterADroppedConnectionANewGameWaitsForItsPlayers()
	{
		EnterArena();
		BuildArena();
		Host.RunFrames(2);
		RivalJoins(Vector3.forward * 5f);
		Assert.True(Host.RunUntil(() => hud.clockLabel.text == "4:59", 15f));
		PhotonNetwork.Disconnect();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "menu", 1f));

		EnterArena();
		BuildArena();
		Host.RunFor(4f);
		Assert.Equal("5:00", hud.clockLabel.text);
		Assert.Empty(errors);
	}

	// what the arena scene holds of its items: the item spawn manager with the item prefabs, a spawner each for a health,
	// an armor and a stim kit, a rapid-fire ammo pickup and the forcefield manager with three forcefields
	static ItemPrefabSpawner[] BuildItems()
	{
		string[] kits = { "health_kit", "armor_kit", "stim_kit" };
		string[] guns = { "rapidfire", "shotgun", "plasmarifle", "grenadelauncher" };
		var prefabs = new GameObject[7];
		for (int i = 0; i < 3; i++)
		{
			prefabs[i] = Host.Prefab(kits[i]);
			prefabs[i].AddComponent<PhotonView>();
			prefabs[i].AddComponent<SphereCollider>().isTrigger = true;
			prefabs[i].AddComponent<Light>();
			prefabs[i].AddComponent<MeshRenderer>();
			var item = prefabs[i].AddComponent<InventoryItemMP>();
			item.itemId = kits[i];
			item.audioSource = prefabs[i].AddComponent<AudioSource>();
			prefabs[i].AddComponent<BounceAndRotateGenericMP>().bounce = true;
		}
		for (int i = 0; i < 4; i++)
		{
			prefabs[3 + i] = Host.Prefab(guns[i] + "_pickup");
			Child(prefabs[3 + i], "Weapon", typeof(MeshRenderer));
			prefabs[3 + i].AddComponent<PhotonView>();
			prefabs[3 + i].AddComponent<SphereCollider>().isTrigger = true;
			prefabs[3 + i].AddComponent<Light>();
			var ammo = prefabs[3 + i].AddComponent<ArmoryItemMP>();
			ammo.weaponName = guns[i];
			ammo.ammo = 50;
		}
		var manager = Asleep<ItemSpawnManager>("Item Spawn Manager");
		manager.prefabs = prefabs;
		manager.gameObject.SetActive(true);
		var spawners = new ItemPrefabSpawner[3];
		for (int i = 0; i < 3; i++)
		{
			spawners[i] = Asleep<ItemPrefabSpawner>("Item Spawner " + i);
			spawners[i].transform.position = new Vector3(-5f + 5f * i, 0f, -5f);
			spawners[i].itemType = (ItemType)i;
			spawners[i].initialDelay = 2f;
			spawners[i].prefabs = prefabs;
			spawners[i].gameObject.SetActive(true);
		}
		((GameObject)Object.Instantiate(prefabs[3], new Vector3(0f, 0f, -10f), Quaternion.identity)).name = "rapidfire_pickup";
		var forcefields = Asleep<ForcefieldManager>("Forcefields", true);
		forcefields.minChangeTime = 5f;
		forcefields.maxChangeTime = 10f;
		forcefields.forcefields = new[] { new GameObject("Forcefield 0"), new GameObject("Forcefield 1"), new GameObject("Forcefield 2") };
		forcefields.gameObject.SetActive(true);
		return spawners;
	}

	// from the menu's lobby into a new room whose round ends at two kills or after the given minutes, up to the loaded
	// arena level
	void EnterArena(int minutes = 5)
	{
		PlayerPrefab();
		BuildMenu();
		lobby.maxKills = 2;
		lobby.minutesOfPlay = minutes;
		Press(multiplayerButton);
		Host.RunUntil(() => GameObject.Find("new game") != null, 5f);
		Press(GameObject.Find("new game").GetComponent<LobbyRoomItem>().button);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "mp-corridor", 5f));
	}

	// another client comes into the room: his player, made by his spawner, arrives, and his arena announces him
	static GameObject RivalJoins(Vector3 at, string name = "Rival")
	{
		PhotonPlayer rival = PhotonNetwork.Join(name);
		GameObject avatar = PhotonNetwork.InstantiateFor(rival, "PlayerMP", at, Quaternion.Euler(0f, 180f, 0f));
		ArenaManager.ScenePhotonView.RPC("PlayerJoined", PhotonTargets.All, rival);
		return avatar.transform.FindChild("Player").gameObject;
	}

	// a scene object that wakes when the scene is all there, with a PhotonView of the scene if it talks over the network
	static T Asleep<T>(string name, bool networked = false) where T : Component
	{
		GameObject go = Asleep(name);
		if (networked) go.AddComponent<PhotonView>();
		return go.AddComponent<T>();
	}

	// the networked player's prefab: the root that PlayerMP names after the owner and its "Player", with stats, kill
	// counter, weapon sync, an armory of a pistol and a rapid-fire gun (each with its laser sight and the particles of its
	// dot), name tag and shield
	static void PlayerPrefab()
	{
		GameObject player = Child(Host.Prefab("PlayerMP"), "Player");
		player.tag = "Player";
		GameObject shield = Child(player, "Shield");
		var colorizer = shield.AddComponent<PlayerShieldColorizerMP>();
		colorizer.renderers = new Renderer[] { shield.AddComponent<MeshRenderer>() };
		colorizer.respawnColor = Color.red;
		colorizer.defaultColor = Color.blue;
		shield.AddComponent<PersonalForceFieldController>().renderers = colorizer.renderers;
		GameObject tracer = Host.Prefab("Tracer");
		tracer.AddComponent<SimpleBullet>();
		var weapons = new Armory.Weapon[2];
		string[] names = { "pistol", "rapidfire" };
		for (int i = 0; i < 2; i++)
		{
			GameObject node = Child(player, names[i]);
			node.transform.localPosition = new Vector3(0f, 0f, 0.8f);
			node.AddComponent<PhotonView>();
			node.AddComponent<PerFrameRaycast>();
			var gun = node.AddComponent<AutoFireSingleBullet>();
			gun.bulletPrefab = tracer;
			gun.muzzleFlashFront = Child(node, "Flash");
			gun.infiniteAmmo = i == 0;
			node.AddComponent<LineRenderer>();
			node.AddComponent<LaserScope>().pointer = Child(node, "Pointer", typeof(MeshRenderer));
			Child(node, "LaserDot", typeof(ParticleEmitter));
			weapons[i] = new Armory.Weapon { name = names[i], infiniteAmmo = i == 0, nodeOnPlayer = node.transform, maxAmmoCount = 200 };
		}
		player.AddComponent<CharacterController>();
		player.AddComponent<PhotonView>();
		var stats = player.AddComponent<Stats>();
		stats.maxArmor = 100f;
		stats.invincibleField = shield.transform;
		player.AddComponent<KillCounterMP>();
		player.AddComponent<WeaponManagerMP>().weapons = weapons.Select(w => w.nodeOnPlayer.gameObject).ToArray();
		player.AddComponent<Armory>().weapons = weapons;
		player.AddComponent<PlayerMP>();
		player.AddComponent<PlayerNameTag>();
	}

	// the arena scene: its camera, the player settings, the spawn manager with two spawn points for the player prefab,
	// the multiplayer HUD with its pause, dismiss and weapon buttons, and the ArenaManager, woken together
	void BuildArena()
	{
		MainCamera();
		var settings = Asleep<PlayerSettingsManagerMP>("Player Settings");
		settings.textures = new[] { new Texture2D(4, 4) };
		var spawns = Asleep<PlayerSpawnManagerMP>("Spawn Manager", true);
		spawns.playerSpawners = new PrefabSpawnerMP[2];
		for (int i = 0; i < 2; i++)
		{
			var point = Asleep<PrefabSpawnerMP>("Spawn Point " + i, true);
			point.transform.position = new Vector3(i == 0 ? -10f : 10f, 0f, 0f);
			point.whenToSpawn = PrefabSpawnerMP.WhenToSpawn.Manual;
			point.prefabToSpawn = Resources.Load("PlayerMP") as GameObject;
			spawns.playerSpawners[i] = point;
		}
		hud = Asleep<HUDControllerMP>("HUD MP");
		GameObject h = hud.gameObject;
		hud.playerHUD.camera = Make("Player HUD", typeof(Camera)).camera;
		hud.healthValueLabel = Child<UILabel>(h, "Health");
		hud.armorValueLabel = Child<UILabel>(h, "Armor");
		hud.killsLabel = Child<UILabel>(h, "Kills");
		hud.clockLabel = Child<UILabel>(h, "Clock");
		hud.healthValueSlider = Child<UISlider>(h, "Health Bar");
		hud.armorValueSlider = Child<UISlider>(h, "Armor Bar");
		hud.killsSlider = Child<UISlider>(h, "Kills Bar");
		hud.clockSlider = Child<UISlider>(h, "Clock Bar");
		hud.armoryButtons = new[] { Child<UIButton>(h, "Pistol"), Child<UIButton>(h, "Rapid Fire") };
		hud.armoryAmmoLabels = new[] { Child<UILabel>(h, "Pistol Ammo"), Child<UILabel>(h, "Rapid Fire Ammo") };
		hud.splatHUD.camera = Make("Splat HUD", typeof(Camera)).camera;
		hud.splatHUD.splatLabel = Child<UILabel>(h, "Splat");
		hud.missionPauseHUD.camera = Make("Pause HUD", typeof(Camera)).camera;
		hud.missionPauseHUD.resumeButtonMessage = "OnMissionResumeButton";
		hud.missionPauseHUD.menuButtonMessage = "OnMissionPauseQuitButton";
		hud.missionPauseHUD.resumeButton = HudButton<ButtonDismissMP>("Resume");
		hud.missionPauseHUD.resumeButton.hudController = hud;
		hud.missionPauseHUD.menuButton = HudButton<ButtonDismissMP>("Quit");
		hud.missionPauseHUD.menuButton.hudController = hud;
		hud.loadingHUD.camera = Make("Loading HUD", typeof(Camera)).camera;
		hud.loadingHUD.loadingLabel = Child<UILabel>(h, "Loading");
		hud.loadingHUD.progressLabel = Child<UILabel>(h, "Progress");
		HudButton<ButtonPauseMP>("Pause").hudController = hud;
		HudButton<ButtonCycleWeaponMP>("Cycle Weapon").hudController = hud;
		arena = Asleep<ArenaManager>("Arena", true);
		foreach (Component c in new Component[] { settings, spawns, spawns.playerSpawners[0], spawns.playerSpawners[1], hud, arena })
			c.gameObject.SetActive(true);
	}

	static T HudButton<T>(string name) where T : Component
	{
		return Make(name, typeof(BoxCollider), typeof(UIButton), typeof(T)).GetComponent<T>();
	}

	// the menu scene's controller with what its multiplayer panel holds: the lobby, the row it copies for each room,
	// the loading screen and the main menu's multiplayer button
	void BuildMenu()
	{
		menu = MenuScene();

		GameObject lobbyGo = Asleep("Lobby");
		lobby = lobbyGo.AddComponent<Lobby>();
		lobby.menuController = menu;
		lobby.draggablePanel = Make("Rooms", typeof(UIDraggablePanel)).GetComponent<UIDraggablePanel>();
		lobby.itemHeight = 40f;
		GameObject rowGo = Child(menu.multiplayerRoot, "Room Row", typeof(LobbyRoomItem));
		LobbyRoomItem row = rowGo.GetComponent<LobbyRoomItem>();
		row.titleLabel = Child<UILabel>(rowGo, "Title");
		row.playerInfoLabel = Child<UILabel>(rowGo, "Players");
		row.descriptionLabel = Child<UILabel>(rowGo, "Description");
		GameObject button = Child(rowGo, "Button", typeof(BoxCollider), typeof(UIButton), typeof(LobbyRoomButton));
		row.buttonLabel = Child<UILabel>(button, "Label");
		row.button = button.GetComponent<UIButton>();
		row.colliders = new Collider[] { button.collider };
		lobby.referenceItem = rowGo;
		menu.lobby = lobby;

		multiplayerButton = Child(menu.mainRoot, "Multiplayer Button", typeof(BoxCollider), typeof(ButtonMultiplayer)).GetComponent<ButtonMultiplayer>();
		multiplayerButton.menuController = menu;
		lobbyGo.SetActive(true);
		menu.gameObject.SetActive(true);
	}
}
