/*
 * Tests the mission levels. Each test boots the game, and LoadMission then builds the level's
 * objects by hand: a mission controller whose next mission is always "serverfarm", a save manager,
 * a HUD with cameras, tweens, buttons and labels, and a player with one pistol. Triggers are
 * placed along the z axis and the player is walked into them. A HUD change is driven by pressing
 * its button and then sending the HUD the matching FadedOut message, instead of running the tween
 * to its end. Host.Reset followed by Listen and a new boot on the same data path stands for a new
 * run, so saved state has to be read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
	HUDController hud;
	MissionController mission;
	Player player;
	ButtonPause pause;
	/// <summary>
	/// Award ids in the order the event raised them; tests compare the whole list, so a repeated
	/// award shows up as a second entry.
	/// </summary>
	readonly List<string> awarded = new List<string>();

	/// <summary>
	/// xUnit makes a new instance for each test, so each test subscribes once and collects into its
	/// own list.
	/// </summary>
	public MissionTests()
	{
		GloryManager.OnAchievementAwarded += Awarded;
	}

	void Awarded(string id)
	{
		awarded.Add(id);
	}

	public override void Dispose()
	{
		// The event is static, so without this each finished test instance would stay subscribed.
		GloryManager.OnAchievementAwarded -= Awarded;
		base.Dispose();
	}

	// J34: the brief shows at the start, pause stops time, a level's MessageTrigger completes the mission with its score,
	// and Continue loads the next mission
	[Fact]
	public void BriefPauseAndCompletionLeadToTheNextMission()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		Host.RunFrames(2);
		// Two frames give the mission start time to show the brief; the player HUD stays hidden
		// until the brief is gone.
		Assert.True(hud.missionBriefHUD.IsVisible);
		Assert.False(hud.playerHUD.IsVisible);
		// The press starts the brief's hide tween (checked next), and the HUD changes over only on
		// the FadedOut message sent after it.
		Press(hud.missionBriefHUD.dismissButton);
		Assert.True(hud.missionBriefHUD.hideBehaviours[0].enabled);
		hud.SendMessage("OnMissionBriefFadedOut");
		Assert.True(hud.playerHUD.IsVisible);
		// Starting health is 100 of 100 and armor is 25 of 100, as the HUD formats them.
		Assert.Equal("100/100", hud.healthValueLabel.text);
		Assert.Equal("25/100", hud.armorValueLabel.text);

		Press(pause);
		// Pausing freezes game time, and resuming must set the scale back to 1.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(hud.missionPauseHUD.IsVisible);
		Assert.Equal("1", hud.missionPauseHUD.statLabels[0].text);
		Press(hud.missionPauseHUD.resumeButton);
		hud.SendMessage("OnMissionPauseFadedOut");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(hud.playerHUD.IsVisible);

		var goal = Trigger<MessageTrigger>(new Vector3(0f, 0f, 10f)).GetComponent<MessageTrigger>();
		goal.message = "CompletedMission";
		// The goal reaches the mission controller only through the trigger's listeners and
		// message.
		goal.listeners = new[] { mission.gameObject };
		Walk(player.gameObject, new Vector3(0f, 0f, 10f));
		Assert.True(hud.missionCompleteHUD.IsVisible);
		// N0 uses the current culture's group separator, so the expected text is formatted the
		// same way instead of being written out.
		Assert.Equal(string.Format("{0:N0}", 1250), hud.missionCompleteHUD.statLabels[3].text);
		Press(hud.missionCompleteHUD.continueButton);
		hud.SendMessage("OnMissionCompleteFadedOut");
		Assert.True(hud.loadingHUD.IsVisible);
		// "serverfarm" is the nextMission that LoadMission sets.
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "serverfarm", 5f));
		Assert.Empty(errors);
	}

	// a signal fails the mission and its screen leads to the menu; Menu on the pause screen leads there too
	[Fact]
	public void FailedOrQuitMissionsReturnToTheMenu()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		var trap = Trigger<TriggerSignalSender>(new Vector3(0f, 0f, 10f)).GetComponent<TriggerSignalSender>();
		trap.collider.isTrigger = true;
		// The signal calls FailMission on the mission controller by name.
		trap.signals.receivers = new[] { new ReceiverItem { receiver = mission.gameObject, action = "FailMission" } };
		Walk(player.gameObject, new Vector3(0f, 0f, 10f));
		Assert.True(hud.missionFailedHUD.IsVisible);
		Press(hud.missionFailedHUD.dismissButton);
		hud.SendMessage("OnMissionFailedFadedOut");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "menu", 2f));

		// The same run loads the mission again straight from the menu, with no new boot.
		LoadMission("warehouse");
		Host.RunFrames(2);
		Press(pause);
		Press(hud.missionPauseHUD.menuButton);
		hud.SendMessage("OnMissionPauseFadedOut");
		// Quitting from the pause screen must restore the time scale that the pause set to 0.
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "menu", 3f));
		Assert.Empty(errors);
	}

	// the next mission from a bundle: Continue downloads levelpack1 from the bundle server into the cache, then loads it
	[Fact]
	public void TheNextMissionOfABundleLoadsAfterTheDownload()
	{
		Assert.True(Boot());
		string server = Path.Combine(dataPath, "bundles");
		Directory.CreateDirectory(Path.Combine(server, "Android", "1"));
		// The file's path is the one the cache check at the end expects: server, platform folder,
		// version 1, then the pack name.
		File.WriteAllBytes(Path.Combine(server, "Android", "1", "levelpack1.unity3d"), new byte[] { 1, 2, 3 });
		LoadMission("warehouse", true);
		// The manager is set up while its object is inactive, so the endpoint and asset list are
		// in place when activation wakes it.
		GameObject abm = Asleep("AssetBundleManager", typeof(AssetBundleManager));
		abm.GetComponent<AssetBundleManager>().baseEndpointURL = "file://" + server;
		abm.GetComponent<AssetBundleManager>().assets = new[] { new AssetBundleManager.Asset { name = "levelpack1", version = 1 } };
		abm.SetActive(true);
		Host.RunFrames(2);

		// The mission is completed directly, with no trigger, because only the Continue path
		// matters here.
		mission.SendMessage("CompletedMission");
		Press(hud.missionCompleteHUD.continueButton);
		hud.SendMessage("OnMissionCompleteFadedOut");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "serverfarm", 5f));
		// Passing this check means the pack went through Unity's cache at version 1, not only
		// through a direct load.
		Assert.True(Caching.IsVersionCached("file://" + server + "/Android/1/levelpack1.unity3d", 1));
		Assert.Empty(errors);
	}

	// a head that lifts the player a level raises the armor maximum, which the HUD shows
	[Fact]
	public void ALevelUpShowsTheNewArmorMaximum()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		Host.RunFrames(2);
		var head = new GameObject("Head", typeof(SphereCollider), typeof(Rigidbody));
		head.transform.position = player.transform.position;
		// The head is placed on the player so the pickup happens within the next two frames.
		head.AddComponent<Head>().XP = 500;
		Host.RunFrames(2);

		Assert.Equal(2, player.Level);
		// The level-up leaves armor at 25 and raises its maximum from 100 to 101.
		Assert.Equal("25/101", hud.armorValueLabel.text);
		Assert.Empty(errors);
	}

	// a splat hidden by the pause does not hide the next one before its time
	[Fact]
	public void ASplatHiddenByThePauseLeavesTheNextOneItsTime()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		var armory = Make("Armory access", typeof(ArmoryAccess));
		Host.RunFrames(2);
		// The first splat is shown, then hidden by the pause one second later.
		armory.SendMessage("OnCircuitTurnedOff");
		Host.RunFor(1f);
		Press(pause);
		Assert.False(hud.splatHUD.IsVisible);
		Press(hud.missionPauseHUD.resumeButton);
		hud.SendMessage("OnMissionPauseFadedOut");
		Host.RunFor(1f);
		armory.SendMessage("OnCircuitTurnedOff");
		// The second splat starts one second after the resume and is checked 1.8 seconds later, so
		// a timer left over from the first splat must not hide it.
		Host.RunFor(1.8f);

		Assert.True(hud.splatHUD.IsVisible);
		Assert.Equal("ARMORY ACCESS GRANTED", hud.splatHUD.splatLabel.text);
	}

	// J35: AutoSaveNow from a level trigger saves the progress and every registered IGetSaved; the save manager's Load takes
	// them back, and so does a new run
	[Fact]
	public void ACheckpointIsReadBackByTheNextRun()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		var checkpoint = Trigger<MessageTrigger>(new Vector3(0f, 0f, 10f));
		checkpoint.GetComponent<MessageTrigger>().message = "AutoSaveNow";
		checkpoint.GetComponent<MessageTrigger>().listeners = new[] { Make("AutoSave", typeof(AutoSave)) };
		// The acid at z 5 lies on the way to the checkpoint at z 10, so the damage is taken before
		// the save.
		var acid = Trigger<AreaDamage>(new Vector3(0f, 0f, 5f));
		acid.collider.isTrigger = true;
		acid.GetComponent<AreaDamage>().damage = 30f;
		Host.RunFrames(2);
		player.SendMessage("PickupHead");
		player.SendMessage("PickupHead");
		int saved = 0;
		// The counter is attached only around the two walks, so only the checkpoint's save counts
		// and Load below is not counted.
		GameSaveManager.GameSaveManagerHandler onSaved = () => saved++;
		GameSaveManager.OnSaved += onSaved;
		Walk(player.gameObject, new Vector3(0f, 0f, 5f));
		Walk(player.gameObject, new Vector3(0f, 0f, 10f));
		GameSaveManager.OnSaved -= onSaved;
		Assert.Equal(1, saved);
		// A third head taken after the save; Load must bring the count back to the two that were
		// saved.
		player.SendMessage("PickupHead");
		GameSaveManager.Instance.Load();
		Assert.Equal(2, player.Heads);

		Host.Reset(dataPath);
		Listen();
		Assert.True(Boot());
		LoadMission("serverfarm");
		Assert.Equal("warehouse", player.Progress);
		Assert.Equal(2, player.Heads);
		// With 100 health and 25 armor at the start, 95 and 0 are consistent with the 30 damage
		// using up all 25 armor and then 5 health.
		Assert.Equal(95f, player.Stats.health);
		Assert.Equal(0f, player.Stats.armor);
		Assert.Empty(errors);
	}

	// a picked-up kit keeps its HUD button after a pause, and two checkpoints hand it to the saved goods once
	[Fact]
	public void APickedUpKitStaysUsableAndIsSavedOnce()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		var kit = Trigger<InventoryItem>(new Vector3(0f, 0f, 5f));
		kit.collider.isTrigger = true;
		kit.GetComponent<InventoryItem>().itemId = "health_kit";
		var autoSave = Make("AutoSave", typeof(AutoSave));
		Host.RunFrames(2);
		// The brief is dismissed so the player HUD and its kit buttons are showing before the
		// pickup.
		Press(hud.missionBriefHUD.dismissButton);
		hud.SendMessage("OnMissionBriefFadedOut");
		Walk(player.gameObject, new Vector3(0f, 0f, 5f));
		Assert.True(hud.healthKitButton.isEnabled);
		Press(pause);
		Press(hud.missionPauseHUD.resumeButton);
		hud.SendMessage("OnMissionPauseFadedOut");
		Assert.True(hud.healthKitButton.isEnabled);

		autoSave.SendMessage("AutoSaveNow");
		// Two saves in a row must hand the one picked-up kit to the goods only once: the quantity
		// stays 1 and the player still holds 1.
		autoSave.SendMessage("AutoSaveNow");
		Assert.Equal(1, VirtualGoodsManager.instance.FindGoodByName("health_kit").quantity);
		Assert.Equal(1, player.HealthKitQuantity);
		Assert.Empty(errors);
	}

	// TriggerToLoadScene with an AutoSave records the scene it loads as the player's progress, then loads it
	[Fact]
	public void TriggerToLoadSceneSavesTheNextSceneAsProgress()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		var exit = new GameObject("Exit", typeof(BoxCollider));
		// Both components go onto the object while it is inactive, so they wake together once it
		// is placed.
		exit.SetActive(false);
		exit.AddComponent<TriggerToLoadScene>().sceneToLoad = "warehouse-b";
		exit.AddComponent<AutoSave>();
		exit.transform.position = new Vector3(0f, 0f, 10f);
		exit.SetActive(true);
		Host.RunFrames(2);
		Walk(player.gameObject, new Vector3(0f, 0f, 10f));

		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "warehouse-b", 2f));
		Assert.Equal("warehouse-b", PlayerPrefs.GetString("progress"));
		Assert.Empty(errors);
	}

	// a signal resets the progress to the first scene, and LoadToMenu takes the player out to the menu
	[Fact]
	public void ResetToTheFirstSceneAndLeaveForTheMenu()
	{
		Assert.True(Boot());
		LoadMission("warehouse");
		var reset = Trigger<TriggerSignalSender>(new Vector3(0f, 0f, 5f));
		reset.collider.isTrigger = true;
		reset.AddComponent<ResetPlayerToFirstScene>();
		// The signal's receiver is the reset object itself, which holds the
		// ResetPlayerToFirstScene component.
		reset.GetComponent<TriggerSignalSender>().signals.receivers = new[] { new ReceiverItem { receiver = reset, action = "ResetPlayerToFirstSceneNow" } };
		var exit = Trigger<LoadToMenu>(new Vector3(0f, 0f, 10f));
		exit.collider.isTrigger = true;
		DataManager.instance.SetString("progress", "warehouse");
		Host.RunFrames(2);
		Walk(player.gameObject, new Vector3(0f, 0f, 5f));
		// The progress goes from "warehouse" back to the first scene, "infiltration".
		Assert.Equal("infiltration", DataManager.instance.GetString("progress"));

		Walk(player.gameObject, new Vector3(0f, 0f, 10f));
		// The player object is turned off as the exit leads to the menu.
		Assert.False(player.gameObject.activeSelf);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "menu", 3f));
		Assert.Empty(errors);
	}

	// J36: completed missions keep the best score per mission and the lifetime totals; heads count over both runs
	[Fact]
	public void MissionScoresKeepTheBestAndTheLifetimeTotals()
	{
		Assert.True(BootWithGlories());
		LoadMission("warehouse");
		Host.RunFrames(2);
		player.SendMessage("PickupHead");
		player.SendMessage("PickupHead");
		mission.SendMessage("CompletedMission");
		Assert.Equal(string.Format("{0:N0}", 0), hud.missionCompleteHUD.statLabels[4].text);
		// The first run gives two heads out of the target of three, so nothing is awarded yet.
		Assert.Empty(awarded);

		// The second run is a new run over the first run's saved glories.
		Host.Reset(dataPath);
		Listen();
		Assert.True(BootWithGlories());
		LoadMission("warehouse");
		var acid = Trigger<AreaDamage>(new Vector3(0f, 0f, 5f));
		acid.collider.isTrigger = true;
		acid.GetComponent<AreaDamage>().damage = 30f;
		Host.RunFrames(2);
		Walk(player.gameObject, new Vector3(0f, 0f, 5f));
		player.SendMessage("PickupHead");
		mission.SendMessage("CompletedMission");

		// This run scores 950. The best stays at the first run's 1250, and the lifetime total is
		// 1250 + 950 = 2200.
		Assert.Equal(string.Format("{0:N0}", 950), hud.missionCompleteHUD.statLabels[3].text);
		Assert.Equal(string.Format("{0:N0}", 1250), hud.missionCompleteHUD.statLabels[4].text);
		Assert.Equal(1250, GloryManager.instance.GetGloryById("warehouse").Value);
		Assert.Equal(2200, GloryManager.instance.GetGloryById("totalscore").Value);
		// Two heads plus one head reach the target of three, so the achievement is awarded once,
		// in this run.
		Assert.Equal(new[] { "totalheads" }, awarded);
		// The award sound leaves this object behind in the scene.
		Assert.NotNull(GameObject.Find("One shot audio"));
		Assert.Empty(errors);
	}

	// a high score whose record was edited (the file re-signed, so only the record's own hashes can tell) is reset
	[Fact]
	public void AnEditedHighScoreIsResetOnTheNextLaunch()
	{
		Assert.True(BootWithGlories());
		LoadMission("warehouse");
		Host.RunFrames(2);
		mission.SendMessage("CompletedMission");
		Host.Reset(dataPath);
		Listen();
		// The saved record is changed between the runs, before the next boot reads it.
		EditSaved("glory-warehouse", ":1250:", ":99999:");

		Assert.True(BootWithGlories());
		Assert.Equal(0, GloryManager.instance.GetGloryById("warehouse").Value);
		// The reset is reported with an error naming the record, so this test doesn't expect an
		// empty error list.
		Assert.Contains(errors, e => e.Contains("glory-warehouse"));
	}

	// a tiered achievement whose tiers are not listed in target order awards each tier once, then is complete
	[Fact]
	public void TiersListedOutOfOrderAreEachAwardedOnce()
	{
		Assert.True(BootWithGlories(g =>
		{
			// The tiers are listed with target 2 first and target 1 second.
			var tiers = g.AddComponent<AchievementTiered>();
			tiers.id = "totalheads";
			tiers.achievements = new[]
			{
				new GloryTracker.TieredAchievementData { target = 2, messageToSendOnAward = "" },
				new GloryTracker.TieredAchievementData { target = 1, messageToSendOnAward = "" },
			};
		}));
		// Each pass completes the mission with one more head and no new boot, so the total goes to
		// 1 and then 2.
		for (int i = 0; i < 2; i++)
		{
			LoadMission("warehouse");
			Host.RunFrames(2);
			player.SendMessage("PickupHead");
			mission.SendMessage("CompletedMission");
		}

		Assert.Equal(new[] { "totalheads", "totalheads" }, awarded);
		// Once every tier has been awarded, the achievement can no longer be found by its id.
		Assert.Null(GloryManager.instance.GetGloryById("totalheads"));
		Assert.Empty(errors);
	}

	// the boot scene whose GloryManager object holds the glories: a high score for the mission, the lifetime score and
	// an achievement for three heads in all, each with its award sound
	static bool BootWithGlories(Action<GameObject> glories = null)
	{
		return Boot(() =>
		{
			GameObject g = GloryManager.instance.gameObject;
			// The GloryManager object is turned off while its glories are added, so they are set
			// up before they wake on reactivation.
			g.SetActive(false);
			if (glories == null)
			{
				g.AddComponent<HighScore>().id = "warehouse";
				g.AddComponent<Leaderboard>().id = "totalscore";
				var heads = g.AddComponent<AchievementCounterToAward>();
				heads.id = "totalheads";
				heads.targetValue = 3;
				// Each default glory gets an audio clip to play on award.
				foreach (Glory glory in g.GetComponents<Glory>()) glory.audioClip = new AudioClip();
			}
			else glories(g);
			g.SetActive(true);
		});
	}

	// the mission level as its scene holds it: the main camera, the mission controller, the save manager, the HUD
	// with its panels, buttons and labels, and the player with one weapon
	void LoadMission(string level, bool nextFromBundle = false)
	{
		// The frame after LoadLevel lets the load finish, so the objects made below belong to the
		// new level.
		Application.LoadLevel(level);
		Host.Frame();
		MainCamera();
		Make("GameSaveManager", typeof(GameSaveManager));
		mission = Make("MissionController", typeof(MissionController)).GetComponent<MissionController>();
		mission.currentMisson = level;
		mission.nextMission = "serverfarm";
		mission.loadNextMissionFromAssetBundle = nextFromBundle;
		hud = Make("HUD", typeof(HUDController)).GetComponent<HUDController>();
		// Only the player HUD's camera starts on; Panel turns every other panel's camera off until
		// the HUD shows it.
		Panel(hud.playerHUD).camera.enabled = true;
		Panel(hud.missionBriefHUD).dismissButton = Dismiss();
		hud.missionBriefHUD.dismissButtonMessage = "OnMissionBriefDismissed";
		Panel(hud.missionFailedHUD).dismissButton = Dismiss();
		hud.missionFailedHUD.dismissButtonMessage = "OnMissionFailedDismissed";
		// Eight stat labels; the tests read index 3 for the score and index 4 as the second score
		// on the complete screen, and index 0 on the pause screen.
		Panel(hud.missionCompleteHUD).statLabels = Labels(8);
		hud.missionCompleteHUD.continueButton = Dismiss();
		hud.missionCompleteHUD.contineButtonMessage = "OnMissionCompleteContinueButton";
		hud.missionCompleteHUD.menuButton = Dismiss();
		hud.missionCompleteHUD.menuButtonMessage = "OnMissionCompleteQuitButton";
		Panel(hud.missionPauseHUD).statLabels = Labels(8);
		hud.missionPauseHUD.resumeButton = Dismiss();
		hud.missionPauseHUD.resumeButtonMessage = "OnMissionResumeButton";
		hud.missionPauseHUD.menuButton = Dismiss();
		hud.missionPauseHUD.menuButtonMessage = "OnMissionPauseQuitButton";
		Panel(hud.loadingHUD).loadingLabel = Labels(1)[0];
		hud.loadingHUD.progressLabel = Labels(1)[0];
		Panel(hud.splatHUD).splatLabel = Labels(1)[0];
		hud.healthValueLabel = Labels(1)[0];
		hud.healthValueSlider = Make("Health", typeof(UISlider)).GetComponent<UISlider>();
		hud.healthValueSliderSprite = Make("Health bar", typeof(UISlicedSprite)).GetComponent<UISlicedSprite>();
		hud.armorValueLabel = Labels(1)[0];
		hud.armorValueSlider = Make("Armor", typeof(UISlider)).GetComponent<UISlider>();
		hud.healthKitButton = Button<UIButton>();
		hud.armorKitButton = Button<UIButton>();
		hud.stimKitButton = Button<UIButton>();
		hud.healthKitQuantityLabel = Labels(1)[0];
		hud.armorKitQuantityLabel = Labels(1)[0];
		hud.stimKitQuantityLabel = Labels(1)[0];
		hud.healthKitProductId = "health_kit";
		hud.armorKitProductId = "armor_kit";
		hud.stimKitProductId = "stim_kit";
		hud.armoryButtons = new[] { Button<UIButton>() };
		hud.armoryAmmoLabels = Labels(1);
		pause = Button<ButtonPause>();
		pause.hudController = hud;

		// The player is built inactive so its weapon, armory and stats are in place before it
		// wakes.
		var p = new GameObject("Player", typeof(CharacterController));
		p.SetActive(false);
		p.tag = "Player";
		var pistol = new GameObject("pistol");
		pistol.transform.parent = p.transform;
		pistol.AddComponent<AutoFireSingleBullet>().muzzleFlashFront = new GameObject("muzzle flash");
		pistol.AddComponent<LineRenderer>();
		pistol.AddComponent<LaserScope>().pointer = Make("laser dot", typeof(MeshRenderer));
		player = p.AddComponent<Player>();
		player.effectsController = p.AddComponent<ParticleEffectsController>();
		// Stats is read after Player is added, and is set to persist so the checkpoint test can
		// read health and armor back in a new run.
		p.GetComponent<Stats>().isPersisted = true;
		// The only weapon is the pistol child, with infinite ammo.
		p.AddComponent<Armory>().weapons = new[] { new Armory.Weapon { name = "pistol", infiniteAmmo = true, nodeOnPlayer = pistol.transform } };
		p.SetActive(true);
	}

	// a panel shown by its own camera, off until the HUD shows it, with a fade-in and a fade-out tween
	static T Panel<T>(T panel) where T : HUDController.HUDElements
	{
		panel.camera = Make("Panel camera", typeof(Camera)).GetComponent<Camera>();
		panel.camera.enabled = false;
		panel.showBehaviours = new Behaviour[] { Make("Fade in", typeof(TweenColor)).GetComponent<TweenColor>() };
		panel.hideBehaviours = new Behaviour[] { Make("Fade out", typeof(TweenColor)).GetComponent<TweenColor>() };
		// Both tweens start off, and the HUD turns them on to show or hide the panel.
		panel.showBehaviours[0].enabled = panel.hideBehaviours[0].enabled = false;
		return panel;
	}

	static T Button<T>() where T : Component
	{
		GameObject go = Make("Button", typeof(BoxCollider), typeof(UIButton));
		// The object already has a UIButton, so for that type the existing one is returned instead
		// of adding a second.
		return typeof(T) == typeof(UIButton) ? go.GetComponent<T>() : go.AddComponent<T>();
	}

	ButtonDismiss Dismiss()
	{
		ButtonDismiss button = Button<ButtonDismiss>();
		button.hudController = hud;
		return button;
	}

	static UILabel[] Labels(int count)
	{
		var labels = new UILabel[count];
		for (int i = 0; i < count; i++) labels[i] = Make("Label", typeof(UILabel)).GetComponent<UILabel>();
		return labels;
	}

	// a trigger box of the level at the given place
	static GameObject Trigger<T>(Vector3 at) where T : Component
	{
		// The box is not a trigger collider unless the caller sets isTrigger.
		GameObject go = Make(typeof(T).Name, typeof(BoxCollider), typeof(T));
		go.transform.position = at;
		return go;
	}
}
