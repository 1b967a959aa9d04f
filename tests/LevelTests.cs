using UnityEngine;
using Xunit;

// The level (J26-J33). After the boot, each test builds what a mission scene holds: the player (tagged Player, with a
// CharacterController, Stats, Armory and Player), the HUD with the panels the level uses, and the level's own objects with
// the fields the scene sets. The player walks with CharacterController.Move; frames run the triggers.
public class LevelTests : GameTest
{
	GameObject player;
	HUDController hud;
	KeypadController keypad;

	// J26: walking into the room wakes its enemy and locks the exit; killing the enemy unlocks it, brings the lamp on and
	// shows "ROOM CLEARED"
	[Fact]
	public void ClearingARoomUnlocksItsExitAndShowsItsRewards()
	{
		Mission();
		dynamic room = MakeRoom(new Vector3(0f, 0f, 10f));
		DoorController door = MakeDoor(new Vector3(0f, 0f, 20f));
		door.gameObject.AddComponent<DoorRoomEncounter>().enterDelay = 0f;
		door.GetComponent<DoorRoomEncounter>().clearedDelay = 0f;
		GameObject lamp = Lamp();
		Enemy enemy = MakeEnemy(new Vector3(2f, 0f, 10f), room);
		enemy.enabled = false;
		Listen(room, door.gameObject, lamp);

		Walk(player, new Vector3(0f, 0f, 10f));
		Assert.True(enemy.enabled);
		Assert.True(door.IsLocked);
		Assert.False(lamp.light.enabled || lamp.renderer.enabled || lamp.collider.enabled);

		Kill(enemy.gameObject);
		Assert.False(door.IsLocked);
		Assert.True(lamp.light.enabled && lamp.renderer.enabled && lamp.collider.enabled);
		Assert.Equal("ROOM CLEARED", hud.splatHUD.splatLabel.text);
		Assert.Empty(errors);
	}

	// must-destroy objects that are not enemies report themselves as their RoomObject says: a wall knocked out by its
	// BlowUp message, a crate destroyed by an ObjectDestroyer; the room is cleared once both are gone
	[Fact]
	public void MustDestroyObjectsThatAreNotEnemiesClearTheRoomWhenGone()
	{
		Mission();
		dynamic room = MakeRoom(new Vector3(0f, 0f, 10f));
		GameObject lamp = Lamp();
		Listen(room, lamp);
		GameObject wall = Member(room, "Wall", RoomObject.WhenToNotifyDestroyed.Disable, typeof(WallBlowUp));
		GameObject crate = Member(room, "Crate", RoomObject.WhenToNotifyDestroyed.Destroy, typeof(ObjectDestroyer));
		crate.GetComponent<ObjectDestroyer>().objectToDestroy = crate;
		Walk(player, new Vector3(0f, 0f, 10f));

		wall.SendMessage("BlowUp");
		Host.RunFrames(2);
		Assert.False(wall.activeSelf);
		Assert.False(lamp.light.enabled);
		crate.SendMessage("DestroyObject");
		Host.RunFrames(2);
		Assert.True(lamp.light.enabled);
		Assert.Empty(errors);
	}

	// the warehouse: once its room is cleared the robot wakes and walks, invincible, to its post, then engages the player;
	// killing it tells the exit switch (RobotWarehouseEncounter), whose SwitchRoomEncounter turns the circuit off and so
	// unlocks the door to HQ
	[Fact]
	public void TheWarehouseRobotWakesWhenItsRoomIsClearedAndItsDeathOpensTheExit()
	{
		Mission();
		dynamic room = MakeRoom(new Vector3(0f, 0f, 10f));
		GameObject wall = Member(room, "Wall", RoomObject.WhenToNotifyDestroyed.Disable, typeof(WallBlowUp));
		Enemy robot = MakeEnemy(new Vector3(5f, 0f, 20f), null);
		robot.enabled = false;
		bool engaged = false;
		robot.OnPlayerDetected += e => engaged = true;
		Circuit circuit = MakeCircuit(true);
		Switch exit = Trigger<Switch>(new Vector3(20f, 0f, 0f));
		exit.gameObject.AddComponent<SwitchRoomEncounter>();
		DoorController door = MakeDoor(new Vector3(20f, 0f, 10f));
		door.initialState = DoorController.DoorState.Locked;
		circuit.nodes.AddRange(new CircuitNode[] { exit, door });
		robot.gameObject.AddComponent<RobotWarehouseEncounter>().roomExitSwitchToHQ = exit.gameObject;
		GameObject w = Make("Warehouse", typeof(Animation));
		var wake = w.AddComponent<WarehouseRobotWarriorEncounter>();
		wake.robotWarrior = robot;
		wake.robotToWalkTo = Make("Post").transform;
		wake.robotToWalkTo.position = new Vector3(4f, 0f, 20f);
		wake.doorOpen = w.AddComponent<AudioSource>();
		wake.doorAlarm = w.AddComponent<AudioSource>();
		Listen(room, w);

		Walk(player, new Vector3(0f, 0f, 10f));
		wall.SendMessage("BlowUp");
		Host.RunFor(wake.delayToAwakenRobot + 0.5f);
		Assert.True(robot.GetComponent<Stats>().invincible);
		Assert.False(robot.enabled || engaged);
		Assert.True(Host.RunUntil(() => robot.enabled, 10f));
		Assert.True(engaged);
		Assert.False(robot.GetComponent<Stats>().invincible);
		Assert.True(Vector3.Distance(robot.transform.position, wake.robotToWalkTo.position) < 0.1f);
		Assert.True(door.IsLocked);
		Kill(robot.gameObject);
		Assert.False(circuit.IsOn);
		Assert.False(door.IsLocked);
		Assert.Empty(errors);
	}

	// J27: the HQ boss taunts when shot and flees at a quarter of his health through the unlocked door; his guards take
	// their posts, the door is locked behind them until they die; then the hunt for the last guard begins
	[Fact]
	public void TheHQEncountersRunTheirPhasesInTurn()
	{
		Mission();
		Enemy boss = MakeEnemy(new Vector3(0f, 0f, 8f), null);
		Enemy[] guards = { MakeEnemy(new Vector3(-3f, 0f, 12f), null), MakeEnemy(new Vector3(3f, 0f, 12f), null) };
		Enemy hidden = MakeEnemy(new Vector3(9f, 0f, 20f), null);
		hidden.GetComponent<Stats>().invincible = true;
		DoorController door = MakeDoor(new Vector3(0f, 0f, 14f));
		door.initialState = DoorController.DoorState.Locked;
		Collider blocker = Make("Blocker", typeof(BoxCollider)).collider;
		blocker.enabled = false;
		GameObject hq = Asleep("HQ");
		var first = hq.AddComponent<HQEncounter1>();
		var second = hq.AddComponent<HQEncounter2>();
		var third = hq.AddComponent<HQEncounter3>();
		first.boss = third.boss = boss.gameObject;
		first.exitDoor = second.exitDoor = door;
		first.blocker = second.blocker = blocker;
		first.bossEscapeDestination = Make("Escape").transform;
		first.bossEscapeDestination.position = new Vector3(0f, 0f, 15f);
		first.nextEncounter = second;
		second.enemies = new[] { guards[0].gameObject, guards[1].gameObject };
		second.destinations = new[] { Make("Post").transform, Make("Post").transform };
		second.destinations[0].position = new Vector3(-2f, 0f, 10f);
		second.destinations[1].position = new Vector3(2f, 0f, 10f);
		second.nextEncounter = third;
		third.enemies = new[] { hidden.gameObject };
		first.nextEncounterDelay = second.nextEncounterDelay = 1f;
		second.enabled = third.enabled = false;
		hq.SetActive(true);
		Host.RunFrames(2);

		Hurt(boss.gameObject, 10f);
		Assert.Equal("\"YOU WILL PERISH!\"", hud.splatHUD.splatLabel.text);
		Hurt(boss.gameObject, 80f);
		Assert.True(Host.RunUntil(() => !boss.gameObject.activeSelf, 30f));
		Assert.True(boss.GetComponent<Stats>().invincible && blocker.enabled && !door.IsLocked);
		Assert.Equal("\"SICK HIM BOYS!\"", hud.splatHUD.splatLabel.text);

		Assert.True(Host.RunUntil(() => door.IsLocked, 30f));
		Host.RunFrames(1);
		Assert.Equal("\"KILL THE INTRUDER!\"", hud.splatHUD.splatLabel.text);
		Assert.False(blocker.enabled);
		Assert.True(Vector3.Distance(guards[0].transform.position, second.destinations[0].position) < 0.2f);
		Kill(guards[0].gameObject);
		Kill(guards[1].gameObject);
		Assert.False(door.IsLocked);

		Assert.True(Host.RunUntil(() => hud.splatHUD.splatLabel.text == "FIND THE GUARDS", 10f));
		Assert.False(hidden.GetComponent<Stats>().invincible);
		Kill(hidden.gameObject);
		Assert.False(third.enabled);
		Assert.Empty(errors);
	}

	// the player dies in the boss fight: the boss gloats and the next encounter never starts
	[Fact]
	public void TheHQBossGloatsWhenThePlayerDies()
	{
		Mission();
		Enemy boss = MakeEnemy(new Vector3(0f, 0f, 8f), null);
		GameObject hq = Asleep("HQ");
		var first = hq.AddComponent<HQEncounter1>();
		var second = hq.AddComponent<HQEncounter2>();
		first.boss = boss.gameObject;
		first.nextEncounter = second;
		second.enabled = false;
		hq.SetActive(true);
		Host.RunFrames(2);

		Kill(player);
		Assert.Equal("\"INTRUDER TERMINATED!\"", hud.splatHUD.splatLabel.text);
		Host.RunFor(first.nextEncounterDelay + 1f);
		Assert.False(second.enabled);
		Assert.Empty(errors);
	}

	// J28: the door opens for the player and closes behind him; the DoorLocker he passes locks it, its light turns red and
	// it no longer opens for him
	[Fact]
	public void TheDoorOpensForThePlayerUntilADoorLockerLocksIt()
	{
		Mission();
		DoorController door = MakeDoor(new Vector3(0f, 0f, 5f));
		GameObject locker = Make("Locker", typeof(BoxCollider));
		locker.collider.isTrigger = true;
		locker.transform.position = new Vector3(0f, 0f, 10f);
		locker.AddComponent<DoorLocker>().door = door;
		Host.RunFrames(1);
		AnimationState opening = door.animation["Door_Large_Open"];
		Assert.Equal(Color.green, door.indicatorLight.light.color);

		Walk(player, new Vector3(0f, 0f, 5f));
		Assert.True(door.animation.IsPlaying("Door_Large_Open") && opening.speed > 0f);
		Walk(player, new Vector3(0f, 0f, 10f));
		Assert.True(opening.speed < 0f);
		Walk(player, new Vector3(0f, 0f, 15f));
		Assert.True(door.IsLocked);
		Assert.Equal(Color.red, door.indicatorLight.light.color);
		Walk(player, new Vector3(0f, 0f, 5f));
		Assert.True(opening.speed < 0f);
		Assert.Empty(errors);
	}

	// an enemy killed in the doorway lets the door close (its DoorToken reports it), on its second pass as on its first
	[Fact]
	public void AnEnemyKilledInTheDoorwayLetsTheDoorClose()
	{
		Mission();
		DoorController door = MakeDoor(new Vector3(0f, 0f, 5f));
		Enemy enemy = MakeEnemy(new Vector3(0f, 0f, 8f), null);
		var body = enemy.GetComponent<CharacterController>();
		AnimationState opening = door.animation["Door_Large_Open"];
		Host.RunFrames(1);

		foreach (float step in new[] { -3f, 3f, -3f })
		{
			body.Move(new Vector3(0f, 0f, step));
			Host.RunFrames(2);
			Assert.Equal(step < 0f, opening.speed > 0f);
		}
		Kill(enemy.gameObject);
		Host.RunFor(enemy.deathDuration);
		Assert.False(enemy.gameObject.activeSelf);
		Assert.True(opening.speed < 0f);
		Assert.Empty(errors);
	}

	// the armory door does not unlock with its circuit while the armory access is not saved; once ArmoryAccess has saved it,
	// the door (as the next level load builds it) does
	[Fact]
	public void TheArmoryDoorUnlocksOnlyOnceTheAccessIsSaved()
	{
		Mission();
		DoorController door = MakeDoor(new Vector3(0f, 0f, 5f), typeof(DoorArmory));
		door.initialState = DoorController.DoorState.Locked;
		Host.RunFrames(1);
		door.SendMessage("OnCircuitTurnedOff");
		Assert.True(door.IsLocked);

		Make("Armory access", typeof(ArmoryAccess)).SendMessage("OnCircuitTurnedOff");
		door = MakeDoor(new Vector3(0f, 0f, 5f), typeof(DoorArmory));
		door.initialState = DoorController.DoorState.Locked;
		Host.RunFrames(1);
		door.SendMessage("OnCircuitTurnedOff");
		Assert.False(door.IsLocked);
		Assert.Empty(errors);
	}

	// J29: standing on the switch for its time turns its circuit off: the forcefield fades out, the moving platform starts
	// and the armory access is granted (saved, "ARMORY ACCESS GRANTED")
	[Fact]
	public void StandingOnASwitchTurnsItsCircuitOff()
	{
		Mission();
		Circuit circuit = MakeCircuit(true);
		Switch pad = Trigger<Switch>(new Vector3(0f, 0f, 5f));
		GameObject f = Asleep("Forcefield");
		f.AddComponent<MeshRenderer>();
		f.AddComponent<Light>();
		f.AddComponent<BoxCollider>();
		var field = f.AddComponent<Forcefield>();
		f.SetActive(true);
		var platform = Trigger<MovingPlatform>(new Vector3(10f, 0f, 0f));
		platform.destination = Make("Platform end").transform;
		platform.enabled = false;
		platform.gameObject.AddComponent<MovingPlatformSwitchEnabler>();
		GameObject armory = Make("Armory access", typeof(ArmoryAccess));
		circuit.nodes.AddRange(new CircuitNode[] { pad, field });
		circuit.otherNodes.AddRange(new[] { platform.gameObject, armory });
		Host.RunFrames(2);
		Assert.True(f.renderer.enabled && f.light.enabled && f.collider.enabled);

		Walk(player, new Vector3(0f, 0f, 5f));
		Host.RunFor(pad.timeToWaitForTrigger);
		Assert.False(circuit.IsOn);
		Assert.Equal("ARMORY ACCESS GRANTED", hud.splatHUD.splatLabel.text);
		Assert.Equal(1, DataManager.instance.GetInt("door-armory", 0));
		Assert.True(platform.enabled);
		Host.RunFor(field.timeToFadeOver + 0.1f);
		Assert.False(f.renderer.enabled || f.light.enabled || f.collider.enabled);
		Assert.True(platform.transform.position.x < 10f);
		Assert.Empty(errors);
	}

	// a node unpaired from its circuit keeps its looks when the circuit toggles
	[Fact]
	public void ANodeUnpairedFromItsCircuitNoLongerFollowsIt()
	{
		Circuit circuit = MakeCircuit(true);
		var device = Make("Device", typeof(MeshRenderer)).AddComponent<Device>();
		device.stateOn = Color.blue;
		device.stateOff = Color.gray;
		circuit.nodes.Add(device);
		Host.RunFrames(1);
		Assert.Equal(Color.blue, device.renderer.material.color);

		device.PairNode(circuit, false);
		circuit.Toggle();
		Assert.Equal(Color.blue, device.renderer.material.color);
		Assert.Empty(errors);
	}

	// a switch group turns its circuit on only once every switch in it is on
	[Fact]
	public void ASwitchGroupTurnsItsCircuitOnOnlyWhenAllItsSwitchesAreOn()
	{
		Mission();
		Circuit circuit = MakeCircuit(false);
		var group = Make("Switch group").AddComponent<SwitchGroup>();
		Switch[] pads = { Trigger<Switch>(new Vector3(0f, 0f, 5f)), Trigger<Switch>(new Vector3(5f, 0f, 5f)) };
		pads[0].transform.parent = pads[1].transform.parent = group.transform;
		circuit.nodes.Add(group);

		Walk(player, new Vector3(0f, 0f, 5f));
		Host.RunFor(pads[0].timeToWaitForTrigger);
		Assert.False(circuit.IsOn);
		Walk(player, new Vector3(5f, 0f, 5f));
		Host.RunFor(pads[1].timeToWaitForTrigger);
		Assert.True(circuit.IsOn);
		Assert.Empty(errors);
	}

	// the moving platform carries the player who steps on it towards its destination, though a crate gets on and off
	// beside him
	[Fact]
	public void TheMovingPlatformCarriesThePlayer()
	{
		Mission();
		var platform = Trigger<MovingPlatform>(new Vector3(0f, 0f, 5f));
		platform.destination = Make("Platform end").transform;
		platform.destination.position = new Vector3(0f, 0f, 15f);

		Walk(player, new Vector3(0f, 0f, 5f));
		var crate = Make("Crate", typeof(CharacterController)).GetComponent<CharacterController>();
		crate.transform.position = platform.transform.position;
		Host.RunFrames(2);
		crate.Move(new Vector3(20f, 0f, 0f));
		Host.RunFor(3f);
		Assert.True(platform.transform.position.z > 12f);
		Assert.Equal(platform.transform.position, player.transform.position);
		Assert.Empty(errors);
	}

	// J30: standing at the HQ keypad opens the HUD keypad; a wrong code clears and closes it and changes nothing; back
	// again, CodeHQ's digits (shown on its signs) pressed on the keypad turn the circuit off and save the unlock
	[Fact]
	public void TheCodeOnTheSignsOpensTheHQKeypadsCircuit()
	{
		Mission();
		Circuit circuit = MakeCircuit(true);
		HQKeypad pad = Trigger<HQKeypad>(new Vector3(0f, 0f, 5f));
		pad.codeHQ = Make("Code").AddComponent<CodeHQ>();
		pad.codeHQ.digits = Signs();
		circuit.nodes.Add(pad);

		Walk(player, new Vector3(0f, 0f, 5f));
		OpenKeypad(pad);
		string code = string.Concat(pad.codeHQ.digits[0].Digit, pad.codeHQ.digits[1].Digit, pad.codeHQ.digits[2].Digit);
		Enter(code == "000" ? "111" : "000");
		Assert.True(circuit.IsOn);
		Assert.Equal("", keypad.sequenceLabel.text);
		Assert.False(hud.keypadHUD.uiCamera.enabled);
		hud.SendMessage("OnKeypadFadedOut");

		Walk(player, Vector3.zero);
		Walk(player, new Vector3(0f, 0f, 5f));
		OpenKeypad(pad);
		Enter(code);
		Assert.False(circuit.IsOn);
		Assert.Equal(1, DataManager.instance.GetInt("door-headquarters", 0));
		Assert.Equal("HQ ACCESS ELEVATED", hud.splatHUD.splatLabel.text);
		Assert.Empty(errors);
	}

	// a NurseryKeypad that is not for one use opens again once the player has left and come back, and its keypad starts
	// empty: the same code turns the circuit back off
	[Fact]
	public void AReusableKeypadOpensAgainAndStartsEmpty()
	{
		Mission();
		Circuit circuit = MakeCircuit(false);
		NurseryKeypad pad = Trigger<NurseryKeypad>(new Vector3(0f, 0f, 5f));
		pad.digits = Signs();
		circuit.nodes.Add(pad);
		Host.RunFrames(1);
		string code = string.Concat(pad.digits[0].Digit, pad.digits[1].Digit, pad.digits[2].Digit);

		foreach (bool on in new[] { true, false })
		{
			Walk(player, new Vector3(0f, 0f, 5f));
			OpenKeypad(pad);
			Assert.Equal("", keypad.sequenceLabel.text);
			Enter(code);
			Assert.Equal(on, circuit.IsOn);
			hud.SendMessage("OnKeypadFadedOut");
			Walk(player, Vector3.zero);
		}
		Assert.Empty(errors);
	}

	// J31: the player sets the alarm off: the alert level rises and the enemies are alerted (its decay is the next test's)
	[Fact]
	public void AnAlarmAlertsTheEnemies()
	{
		Mission();
		AlarmController alarm = MakeAlarm(AlarmController.AlertLevel.Low);
		Enemy guard = MakeEnemy(new Vector3(0f, 0f, 30f), null);
		bool alerted = false;
		guard.OnPlayerDetected += e => alerted = true;
		Host.RunFrames(1);

		Walk(player, new Vector3(0f, 0f, 5f));
		Assert.Equal(AlarmController.AlertLevel.Low, alarm.alertLevel);
		Assert.True(alerted);
		Assert.Empty(errors);
	}

	// the alarm decays one level at a time: late in the game a Medium alert lasts twice the decay time, then Low once more
	[Fact]
	public void AnAlarmDecaysLevelByLevelWhateverTheGameTime()
	{
		Mission();
		AlarmController alarm = MakeAlarm(AlarmController.AlertLevel.Low, AlarmController.AlertLevel.Medium);
		Host.RunFor(30f);

		Walk(player, new Vector3(0f, 0f, 5f));
		Walk(player, new Vector3(0f, 0f, 10f));
		Assert.Equal(AlarmController.AlertLevel.Medium, alarm.alertLevel);
		Host.RunFor(2f * alarm.alarmDecayTime + 0.1f);
		Assert.Equal(AlarmController.AlertLevel.Low, alarm.alertLevel);
		Host.RunFor(alarm.alarmDecayTime);
		Assert.Equal(AlarmController.AlertLevel.None, alarm.alertLevel);
		Assert.False(alarm.enabled);
		Assert.Empty(errors);
	}

	// J32: the player walks into a TriggerSignalSender: each receiver gets its action after its delay (a gate's collider
	// switched off at once, a sound played after half a second, a crate destroyed after a second); an object whose sound
	// plays on awake goes once its clip has played
	[Fact]
	public void ATriggerSendsEachSignalAfterItsDelay()
	{
		Mission();
		var sender = Trigger<TriggerSignalSender>(new Vector3(0f, 0f, 5f));
		GameObject gate = Make("Gate", typeof(BoxCollider), typeof(ColliderDisabler));
		gate.GetComponent<ColliderDisabler>().colliderToDisable = gate.collider;
		GameObject speaker = Make("Speaker", typeof(PlayAudioDelayed));
		speaker.audio.playOnAwake = false;
		speaker.audio.clip = new AudioClip();
		GameObject crate = Make("Crate", typeof(ObjectDestroyer));
		crate.GetComponent<ObjectDestroyer>().objectToDestroy = crate;
		sender.signals.receivers = new[]
		{
			new ReceiverItem { receiver = gate, action = "DisableCollider" },
			new ReceiverItem { receiver = speaker, action = "Now", delay = 0.5f },
			new ReceiverItem { receiver = crate, action = "DestroyObject", delay = 1f },
		};

		Walk(player, new Vector3(0f, 0f, 5f));
		Assert.False(gate.collider.enabled);
		Assert.False(speaker.audio.isPlaying);
		Host.RunFor(0.5f);
		Assert.True(speaker.audio.isPlaying);
		Assert.True(crate != null);
		Host.RunFor(0.5f);
		Assert.True(crate == null);

		GameObject blast = Asleep("Blast");
		blast.AddComponent<AudioSource>().clip = new AudioClip();
		blast.AddComponent<ObjectDestroyWhenAudioDone>();
		blast.SetActive(true);
		Host.RunFor(0.9f);
		Assert.True(blast != null && blast.audio.isPlaying);
		Host.RunFor(0.2f);
		Assert.True(blast == null);
		Assert.Empty(errors);
	}

	// J33: at a good graphics setting FogOfWarSpawner puts the fine fog over the player; his revealer, wider with the
	// bioscanner he owns, clears a circle, so the enemy under fog stays hidden until he comes near; the bioscanner shows
	// blips for both enemies in range and hides while he fires
	[Fact]
	public void TheFogHidesWhatThePlayerCannotSeeAndTheBioscannerShowsIt()
	{
		Mission("bioscanner");
		PlayerPrefs.SetInt(QualityManager.KEY_GRAPHIC_SETTING, (int)QualityManager.GraphicSetting.Good);
		Make("Quality", typeof(QualityManager));
		GameObject spawner = Asleep("Fog spawner");
		spawner.AddComponent<FogOfWarSpawner>().fogOfWarPrefabs = new[] { Fog("Fine fog"), Fog("Coarse fog") };
		spawner.SetActive(true);
		Renderer near = Hidden(MakeEnemy(new Vector3(0f, 0f, 6f), null));
		Renderer far = Hidden(MakeEnemy(new Vector3(0f, 0f, 12f), null));
		Host.RunFrames(2);

		var fog = (FogOfWar)Object.FindObjectOfType(typeof(FogOfWar));
		Assert.Equal("Fine fog(Clone)", fog.name);
		Assert.Equal(player.transform.position, fog.transform.position);
		Assert.True(near.enabled);
		Assert.False(far.enabled);
		Walk(player, new Vector3(0f, 0f, 6f));
		Assert.True(far.enabled);
		Assert.Equal(player.transform.position, fog.transform.position);

		Host.RunFor(1f);
		Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType(typeof(GameObject)), o => o.name == "Blip(Clone)" && ((GameObject)o).renderer.enabled).Length);
		Material ring = player.transform.Find("bioscanner").renderer.material;
		Assert.Equal(1f, ring.GetColor("_TintColor").a);
		player.transform.Find("pistol").SendMessage("OnStartFire");
		Host.RunFor(0.5f);
		Assert.Equal(0f, ring.GetColor("_TintColor").a);
		Assert.Empty(errors);
	}

	// an unowned bioscanner stays off: no blips, and the player's fog circle keeps its size
	[Fact]
	public void WithoutTheBioscannerNoBlipsShow()
	{
		Mission();
		MakeEnemy(new Vector3(0f, 0f, 6f), null);
		Host.RunFor(1f);
		Assert.False(player.GetComponent<Bioscanner>().enabled);
		Assert.Equal(5f, player.GetComponent<FogOfWarRevealer>().radius);
		Assert.Null(GameObject.Find("Blip(Clone)"));
		Assert.Empty(errors);
	}

	// the fog is lifted while the camera pans (RTSCameraPan's buttons) and once FPSDisplay's toggle switches it off: a
	// FogOfWarVisbilityCheckerMulti far from the player then shows its renderers and behaviours
	[Fact]
	public void PanningOrSwitchingTheFogOffShowsWhatItHid()
	{
		Mission();
		GameObject fog = Make("Fog", typeof(FogOfWar));
		Make("FPS", typeof(FPSDisplay)).GetComponent<FPSDisplay>().fow = fog;
		Make("Camera rig", typeof(RTSCameraPan));
		GameObject lamp = Asleep("Lamp");
		lamp.transform.position = new Vector3(0f, 0f, 12f);
		var checker = lamp.AddComponent<FogOfWarVisbilityCheckerMulti>();
		checker.renderers = new Renderer[] { lamp.AddComponent<MeshRenderer>() };
		checker.behaviours = new Behaviour[] { lamp.AddComponent<Light>() };
		lamp.SetActive(true);
		Host.RunFrames(2);
		Assert.False(lamp.renderer.enabled || lamp.light.enabled);

		Host.PressButton("Left");
		Host.RunFrames(2);
		Assert.True(lamp.renderer.enabled && lamp.light.enabled);
		Host.RunFrames(1);
		Assert.False(lamp.renderer.enabled || lamp.light.enabled);
		Host.PressButton("Toggle");
		Host.RunFrames(2);
		Assert.False(fog.activeSelf);
		Assert.True(lamp.renderer.enabled && lamp.light.enabled);
		Assert.Empty(errors);
	}

	// ---- the scene ----

	// the boot (the player owning the given goods), then the mission scene's HUD and player; the level's objects are
	// added before the first frame runs
	void Mission(params string[] owned)
	{
		Assert.True(Boot());
		foreach (string good in owned) VirtualGoodsManager.instance.FindGoodByName(good).Give(1);
		GameObject h = Asleep("HUD");
		hud = h.AddComponent<HUDController>();
		hud.splatHUD.camera = Make("Splat camera", typeof(Camera)).camera;
		hud.splatHUD.splatLabel = Label();
		hud.keypadHUD.camera = Make("Keypad camera", typeof(Camera), typeof(UICamera)).camera;
		hud.keypadHUD.uiCamera = hud.keypadHUD.camera.GetComponent<UICamera>();
		hud.keypadHUD.camera.enabled = hud.keypadHUD.uiCamera.enabled = false;
		GameObject k = Asleep("Keypad");
		keypad = k.AddComponent<KeypadController>();
		keypad.sequenceLabel = Label();
		keypad.enabled = false;
		foreach (string key in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "enter", "reset" })
		{
			var button = Child(k, key, typeof(BoxCollider), typeof(UIButton)).AddComponent<KeypadButton>();
			button.keypadController = keypad;
			button.key = key == "enter" ? KeypadController.Key.Enter : key == "reset" ? KeypadController.Key.Reset : KeypadController.Key.Number;
			button.number = key;
			button.collider.enabled = false;
		}
		hud.keypadHUD.keypadController = keypad;
		k.SetActive(true);
		hud.healthValueLabel = Label();
		hud.armorValueLabel = Label();
		hud.healthValueSlider = Make("Health", typeof(UISlider)).GetComponent<UISlider>();
		hud.armorValueSlider = Make("Armor", typeof(UISlider)).GetComponent<UISlider>();
		hud.healthValueSliderSprite = Make("Health bar", typeof(UISlicedSprite)).GetComponent<UISlicedSprite>();
		hud.healthKitButton = Make("Health kit", typeof(BoxCollider), typeof(UIButton)).GetComponent<UIButton>();
		hud.armorKitButton = Make("Armor kit", typeof(BoxCollider), typeof(UIButton)).GetComponent<UIButton>();
		hud.stimKitButton = Make("Stim kit", typeof(BoxCollider), typeof(UIButton)).GetComponent<UIButton>();
		hud.healthKitQuantityLabel = Label();
		hud.armorKitQuantityLabel = Label();
		hud.stimKitQuantityLabel = Label();
		hud.healthKitProductId = "health_kit";
		hud.armorKitProductId = "armor_kit";
		hud.stimKitProductId = "stim_kit";
		hud.armoryButtons = new[] { Make("Pistol", typeof(BoxCollider), typeof(UIButton)).GetComponent<UIButton>() };
		hud.armoryAmmoLabels = new[] { Label() };

		player = Asleep("Player");
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<CharacterController>();
		GameObject pistol = Child(player, "pistol", typeof(PerFrameRaycast), typeof(LineRenderer));
		var gun = pistol.AddComponent<AutoFireSingleBullet>();
		gun.muzzleFlashFront = new GameObject("muzzle flash");
		gun.bulletPrefab = Host.Prefab("Bullet");
		gun.bulletPrefab.AddComponent<SimpleBullet>();
		gun.player = player;
		pistol.AddComponent<LaserScope>().pointer = Make("laser dot", typeof(MeshRenderer));
		var p = player.AddComponent<Player>();
		p.effectsController = player.AddComponent<ParticleEffectsController>();
		p.helmet = Child(player, "Helmet", typeof(MeshRenderer)).renderer;
		p.helmet.enabled = false;
		p.fogOfWar = player.AddComponent<FogOfWarRevealer>();
		player.AddComponent<Armory>().weapons = new[] { new Armory.Weapon { name = "pistol", infiniteAmmo = true, nodeOnPlayer = pistol.transform } };
		var scanner = player.AddComponent<Bioscanner>();
		scanner.blipMarkerObject = Host.Prefab("Blip");
		scanner.blipMarkerObject.AddComponent<MeshRenderer>().enabled = false;
		scanner.effectiveRange = 15f;
		scanner.maximumTracks = 8;
		scanner.maxRingOpacity = scanner.maxMarkerOpacity = 1f;
		scanner.fadeInTime = scanner.fadeOutTime = 0.25f;
		player.SetActive(true);
		h.SetActive(true);
	}

	// a room that is its own trigger segment, 10 units wide (Photon's stand-in also has a class named Room, so the level's
	// is reached through RoomObject.room)
	static dynamic MakeRoom(Vector3 at)
	{
		GameObject go = Asleep("Room");
		go.transform.position = at;
		dynamic room = go.AddComponent(typeof(RoomObject).GetField("room").FieldType);
		go.collider.isTrigger = true;
		((BoxCollider)go.collider).size = new Vector3(10f, 4f, 10f);
		room.segments.Add(room);
		go.SetActive(true);
		return room;
	}

	// the room tells these objects of its events
	static void Listen(Component room, params GameObject[] listeners)
	{
		var links = room.GetComponent<RoomLinks>();
		links.listeners = new RoomLinks.Listener[listeners.Length];
		for (int i = 0; i < listeners.Length; i++) links.listeners[i] = new RoomLinks.Listener { listener = listeners[i] };
	}

	// a closed door with its trigger, its opening clip and an indicator light
	static DoorController MakeDoor(Vector3 at, params System.Type[] components)
	{
		GameObject go = Asleep("Door");
		go.transform.position = at;
		go.AddComponent<BoxCollider>().isTrigger = true;
		((BoxCollider)go.collider).size = new Vector3(2f, 2f, 2f);
		go.AddComponent<Animation>().AddClip(new AnimationClip(), "Door_Large_Open");
		var door = go.AddComponent<DoorController>();
		door.indicatorLight = Child(go, "Indicator", typeof(Light)).AddComponent<IndicatorLight>();
		foreach (System.Type t in components) go.AddComponent(t);
		go.SetActive(true);
		return door;
	}

	// a cyborg (of the room, which must see it destroyed); its Stats tell it when it is shot and killed
	static Enemy MakeEnemy(Vector3 at, dynamic room)
	{
		GameObject go = Asleep("Enemy");
		go.transform.position = at;
		go.AddComponent<NavMeshAgent>();
		var looks = go.AddComponent<CyborgAnimationController>();
		looks.animation = go.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "death", "run", "gun-start" }) looks.animation.AddClip(new AnimationClip(), clip);
		looks.gunArmBone = go.transform;
		looks.character = go.AddComponent<CharacterController>();
		var stats = go.AddComponent<Stats>();
		stats.invincibleField = Child(go, "Force field").transform;
		go.AddComponent<HealthBar>();
		stats.damageSignals.receivers = new[] { new ReceiverItem { receiver = go, action = "ShotByPlayer" } };
		stats.dieSignals.receivers = new[] { new ReceiverItem { receiver = go, action = "Killed" } };
		var enemy = go.AddComponent<Enemy>();
		enemy.canSensePlayer = false;
		if (room != null) Member(room, go, RoomObject.WhenToNotifyDestroyed.Never);
		go.SetActive(true);
		return enemy;
	}

	// an object of the room that must be destroyed before the room is cleared
	static GameObject Member(dynamic room, string name, RoomObject.WhenToNotifyDestroyed when, params System.Type[] components)
	{
		GameObject go = Make(name, components);
		go.transform.position = room.transform.position;
		Member(room, go, when);
		return go;
	}

	static void Member(dynamic room, GameObject go, RoomObject.WhenToNotifyDestroyed when)
	{
		var ro = go.AddComponent<RoomObject>();
		ro.Room = room;
		ro.mustBeDestroyed = true;
		ro.whenToNotifyDestroy = when;
		room.roomObjects.Add(ro);
	}

	// a lamp whose light, renderer and collider come on when the room is cleared
	static GameObject Lamp()
	{
		GameObject lamp = Asleep("Lamp");
		lamp.AddComponent<BehaviourEnabledRoomCleared>().behaviours = new Behaviour[] { lamp.AddComponent<Light>() };
		lamp.AddComponent<MeshRenderer>();
		lamp.AddComponent<ObjectRenderRoomCleared>();
		lamp.AddComponent<BoxCollider>();
		lamp.AddComponent<ColliderEnableRoomCleared>();
		lamp.SetActive(true);
		return lamp;
	}

	static void Kill(GameObject target)
	{
		var stats = target.GetComponent<Stats>();
		Hurt(target, stats.health + stats.armor + 1f);
	}

	// a hit from the player's weapon
	static void Hurt(GameObject target, float damage)
	{
		target.GetComponent<Stats>().OnDamage(damage, Vector3.forward, WeaponType.Ballistic);
		Host.RunFrames(2);
	}

	// a circuit, on or off at the start; its nodes pair with it at its Start
	static Circuit MakeCircuit(bool on)
	{
		GameObject go = Asleep("Circuit");
		var circuit = go.AddComponent<Circuit>();
		circuit.startActive = on;
		go.SetActive(true);
		return circuit;
	}

	// an alarm with its triggers in a row, from z = 5 on, raising the alert up to the given levels
	static AlarmController MakeAlarm(params AlarmController.AlertLevel[] levels)
	{
		var alarm = Make("Alarm", typeof(AlarmController)).GetComponent<AlarmController>();
		alarm.alarmDecayTime = 5f;
		for (int i = 0; i < levels.Length; i++)
		{
			GameObject go = Child(alarm.gameObject, "Alarm trigger", typeof(BoxCollider));
			go.collider.isTrigger = true;
			go.transform.position = new Vector3(0f, 0f, 5f + 5f * i);
			go.AddComponent<AlarmTrigger>().securityLevel = levels[i];
		}
		return alarm;
	}

	// a fog prefab that follows what it is stuck to
	static GameObject Fog(string name)
	{
		GameObject fog = Host.Prefab(name);
		fog.AddComponent<FogOfWar>();
		fog.AddComponent<StickToTransformPosition>();
		return fog;
	}

	// the enemy's body, shown only where the fog lets the player see
	static Renderer Hidden(Enemy enemy)
	{
		enemy.gameObject.AddComponent<FogOfWarVisbilityChecker>();
		return enemy.gameObject.AddComponent<MeshRenderer>();
	}

	// three digit signs as CodeHQ or a NurseryKeypad shows its code on
	static DigitSign[] Signs()
	{
		var signs = new DigitSign[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject go = Asleep("Digit");
			go.AddComponent<MeshRenderer>();
			signs[i] = go.AddComponent<DigitSign>();
			signs[i].digitTextures = new Texture[10];
			for (int d = 0; d < 10; d++) signs[i].digitTextures[d] = new Texture2D(8, 8);
			go.SetActive(true);
		}
		return signs;
	}

	// the player waits at the keypad until the HUD shows it; its panel fades in (the tween's finish message)
	void OpenKeypad(Switch pad)
	{
		Host.RunFor(pad.timeToWaitForTrigger);
		Assert.True(hud.keypadHUD.camera.enabled);
		hud.SendMessage("OnKeypadFadedIn");
	}

	// the digits, then Enter, pressed on the HUD keypad as UICamera sends touches to the button it finds
	void Enter(string code)
	{
		foreach (string key in new[] { code[0].ToString(), code[1].ToString(), code[2].ToString(), "enter" })
		{
			Transform button = keypad.transform.Find(key);
			Assert.True(hud.keypadHUD.uiCamera.enabled && button.collider.enabled, key + " takes no touch");
			Press(button);
		}
		Host.RunFrames(2);
	}

	// a trigger box of the level at the given place
	static T Trigger<T>(Vector3 at) where T : Component
	{
		GameObject go = Make(typeof(T).Name, typeof(BoxCollider));
		go.collider.isTrigger = true;
		go.transform.position = at;
		return go.AddComponent<T>();
	}

	static UILabel Label()
	{
		return Make("Label", typeof(UILabel)).GetComponent<UILabel>();
	}
}
