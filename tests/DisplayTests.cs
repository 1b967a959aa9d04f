using System.Collections.Generic;
using UnityEngine;
using VirtualGoodsFramework;
using Xunit;

public class DisplayTests : GameTest
{
	// J40: a second display takes the TV camera and the fill camera's clear colour, also for a camera and a player's camera follow that start
	// later; all go back when it is unplugged
	[Fact]
	public void ASecondDisplayTakesTheCamerasAndGivesThemBack()
	{
		Make("SecondaryDisplayManager", typeof(SecondaryDisplayManager));
		Camera tv = Make("TVCamera", typeof(SecondaryDisplayCamera)).camera;
		var fill = Make("FillCamera", typeof(SecondaryDisplayFillCamera)).GetComponent<SecondaryDisplayFillCamera>();
		fill.clearFlags = CameraClearFlags.SolidColor;
		fill.backgroundColor = Color.black;
		Color original = fill.camera.backgroundColor;
		Host.Frame();
		Assert.Equal(0, tv.targetDisplay);

		Host.ConnectDisplay(1920, 1080);
		Host.RunFor(1.1f);
		Assert.Equal(1, tv.targetDisplay);
		Assert.Equal(CameraClearFlags.SolidColor, fill.camera.clearFlags);
		Assert.Equal(Color.black, fill.camera.backgroundColor);
		Camera late = Make("LateCamera", typeof(SecondaryDisplayCamera)).camera;
		var follow = Make("LatePlayer", typeof(CharacterController), typeof(PlayerMoveController), typeof(SecondaryDisplayPlayerMovementModifier)).GetComponent<PlayerMoveController>();
		Host.Frame();
		Assert.Equal(1, late.targetDisplay);
		Assert.Equal(0f, follow.cameraPreview);

		Host.DisconnectDisplay();
		Host.RunFor(1.1f);
		Assert.Equal(new[] { 0, 0 }, new[] { tv.targetDisplay, late.targetDisplay });
		Assert.Equal(2f, follow.cameraPreview);
		Assert.Equal(CameraClearFlags.Skybox, fill.camera.clearFlags);
		Assert.Equal(original, fill.camera.backgroundColor);
		Assert.Empty(errors);
	}

	// the rendering resolution keeps the main screen's shape, or is the forced one
	[Fact]
	public void TheSecondDisplayKeepsTheMainAspectOrTheForcedResolution()
	{
		var manager = Make("SecondaryDisplayManager", typeof(SecondaryDisplayManager)).GetComponent<SecondaryDisplayManager>();
		manager.maintainMainScreenAspectRatio = true;
		Host.ConnectDisplay(1024, 768);
		Host.RunFor(1.1f);
		Assert.Equal(new[] { 1365, 768 }, new[] { manager.SecondaryDisplay.renderingWidth, manager.SecondaryDisplay.renderingHeight });

		Host.DisconnectDisplay();
		Host.RunFor(1.1f);
		Assert.Null(manager.SecondaryDisplay);
		manager.forceSecondaryResolution = true;
		Host.ConnectDisplay(1024, 768);
		Host.RunFor(1.1f);
		Assert.Equal(new[] { 1920, 1080 }, new[] { manager.SecondaryDisplay.renderingWidth, manager.SecondaryDisplay.renderingHeight });
	}

	// J41: a switch bobs and spins while its circuit is on and it is seen, and rests when the player turns it off;
	// a pickup whose model relays its visibility bobs while the model is seen
	[Fact]
	public void SwitchesAndPickupsMoveOnlyWhileSeen()
	{
		var sw = Make("Switch", typeof(MeshRenderer), typeof(BoxCollider), typeof(BounceAndRotate), typeof(Switch));
		sw.collider.isTrigger = true;
		var bounce = sw.GetComponent<BounceAndRotate>();
		bounce.bounce = bounce.rotate = true;
		var circuit = Make("Circuit").AddComponent<Circuit>();
		circuit.startActive = true;
		circuit.nodes.Add(sw.GetComponent<Switch>());
		var pickup = Make("Pickup", typeof(BounceAndRotateGeneric));
		pickup.GetComponent<BounceAndRotateGeneric>().bounce = true;
		var model = Make("Model", typeof(MeshRenderer), typeof(VisibilityMessageRelay));
		model.transform.parent = pickup.transform;
		model.GetComponent<VisibilityMessageRelay>().messageTarget = pickup;

		Host.RunFrames(5);
		Assert.True(sw.transform.position.y > 0f);
		Assert.NotEqual(Quaternion.identity, sw.transform.rotation);
		Assert.True(pickup.transform.position.y > 0f);
		model.renderer.enabled = false;
		Host.Frame();
		float y = pickup.transform.position.y;
		Host.RunFrames(3);
		Assert.Equal(y, pickup.transform.position.y);

		var player = Make("Player", typeof(CharacterController));
		player.tag = "Player";
		Host.RunFor(2.2f);
		Assert.False(circuit.IsOn);
		Assert.Equal(Vector3.zero, sw.transform.position);
		Assert.Equal(Quaternion.identity, sw.transform.rotation);
		Assert.False(bounce.enabled);
		Assert.Empty(errors);
	}

	// each mode turns its behaviour on when seen and off when unseen as its name says
	[Fact]
	public void BehavioursFollowVisibilityByTheirMode()
	{
		var robot = Make("Robot", typeof(MeshRenderer));
		var enabler = robot.AddComponent<BehaviourWhenRenderEnabler>();
		var modes = new[] { BehaviourWhenRenderEnabler.Mode.Default, BehaviourWhenRenderEnabler.Mode.OnAndStayOn, BehaviourWhenRenderEnabler.Mode.OnThenStayOff, BehaviourWhenRenderEnabler.Mode.TurnOffOnly };
		var lights = new Light[modes.Length];
		enabler.settings = new BehaviourWhenRenderEnabler.Setting[modes.Length];
		for (int i = 0; i < modes.Length; i++)
		{
			lights[i] = Make("Light" + i, typeof(Light)).light;
			enabler.settings[i] = new BehaviourWhenRenderEnabler.Setting { behaviour = lights[i], mode = modes[i], disableOnStart = i < 3 };
		}

		Host.Frame();
		Assert.Equal(new[] { true, true, true, true }, System.Array.ConvertAll(lights, l => l.enabled));
		robot.renderer.enabled = false;
		Host.Frame();
		Assert.Equal(new[] { false, true, false, false }, System.Array.ConvertAll(lights, l => l.enabled));
		robot.renderer.enabled = true;
		Host.Frame();
		Assert.Equal(new[] { true, true, false, false }, System.Array.ConvertAll(lights, l => l.enabled));
	}

	// a belt scrolls its texture and wraps (1.1 turns in 2.2 s); a flickering screen steps its offset through the four quadrants in turn
	[Fact]
	public void TextureOffsetsStepAndScroll()
	{
		var belt = Make("Belt", typeof(MeshRenderer), typeof(TextureOffsetRunner));
		var runner = belt.GetComponent<TextureOffsetRunner>();
		runner.speed = 0.5f;
		runner.direction = TextureOffsetRunner.Direction.Y;
		Host.RunFor(2.2f);
		Vector2 offset = belt.renderer.material.mainTextureOffset;
		Assert.Equal(0f, offset.x);
		Assert.InRange(offset.y, 0.09f, 0.11f);

		var screen = Make("Screen", typeof(MeshRenderer));
		screen.SetActive(false);
		var flicker = screen.AddComponent<UVOffsetController>();
		flicker.modifyIlluminTexture = true;
		flicker.minUpdateRate = flicker.maxUpdateRate = 0.1f;
		screen.SetActive(true);
		Material mat = screen.renderer.material;
		Host.RunFor(0.05f);
		var quadrants = new List<int>();
		for (int i = 0; i < 5; i++)
		{
			Host.RunFor(0.1f);
			Assert.Equal(mat.mainTextureOffset, mat.GetTextureOffset("_Illum"));
			quadrants.Add((mat.mainTextureOffset.x > 0f ? 1 : 0) + (mat.mainTextureOffset.y > 0f ? 2 : 0));
		}
		for (int i = 1; i < 5; i++) Assert.Equal((quadrants[i - 1] + 1) % 4, quadrants[i]);
		Assert.Empty(errors);
	}

	// a panel fade and a colour pulse start again from their first value each time they are switched on
	[Fact]
	public void TweensRestartWhenEnabled()
	{
		GameObject panel = Asleep("Panel");
		var fade = panel.AddComponent<TweenPanelAlpha>();
		fade.uiPanelAlpha = panel.AddComponent<UIPanelAlpha>();
		fade.uiPanelAlpha.enabled = false;
		fade.to = 1f;
		fade.duration = 0.5f;
		panel.SetActive(true);
		Assert.Equal(0f, fade.uiPanelAlpha.alpha);
		Assert.True(fade.uiPanelAlpha.enabled);
		Host.RunFor(0.6f);
		Assert.Equal(1f, fade.uiPanelAlpha.alpha);
		Assert.False(fade.enabled);
		fade.enabled = true;
		Assert.Equal(0f, fade.uiPanelAlpha.alpha);

		var pulse = Make("Label", typeof(UILabel), typeof(TweenColorAutoReset)).GetComponent<TweenColorAutoReset>();
		pulse.to = Color.black;
		Host.RunFor(0.5f);
		pulse.enabled = false;
		pulse.enabled = true;
		Host.Frame();
		Assert.True(pulse.GetComponent<UILabel>().color.r > 0.95f);
		Assert.Empty(errors);
	}

	// a multi-state button shows its default state's sprite from the first, and keeps its size when the state changes
	[Fact]
	public void AMultiStateButtonShowsItsStatesSprite()
	{
		var atlas = Make("Atlas").AddComponent<UIAtlas>();
		atlas.spriteList.Add(new UIAtlas.Sprite { name = "off", outer = new Rect(0f, 0f, 32f, 32f) });
		atlas.spriteList.Add(new UIAtlas.Sprite { name = "on", outer = new Rect(0f, 0f, 64f, 32f) });
		GameObject button = Asleep("Button");
		var icon = Make("Icon").AddComponent<UISprite>();
		icon.atlas = atlas;
		icon.transform.parent = button.transform;
		icon.transform.localScale = new Vector3(40f, 40f, 1f);
		var states = button.AddComponent<UIMultiStateButton>();
		states.spriteNames = new[] { "off", "on" };
		states.defaultState = 1;
		button.SetActive(true);
		Host.Frame();
		Assert.Equal(1, states.GetState());
		Assert.Equal("on", icon.spriteName);

		states.SetState(0);
		Assert.Equal("off", icon.spriteName);
		states.SetState(2);
		Assert.Equal(0, states.GetState());
		Assert.Equal(new Vector3(40f, 40f, 1f), icon.transform.localScale);
	}

	// the frame-rate label reads 50 at 0.02 s a frame; the target frame rate is set; a pinned bone and a placed button hold their place
	[Fact]
	public void FrameRateAndPlacementHelpers()
	{
		GameObject rate = Asleep("FrameRate");
		rate.AddComponent<TargetFrameRate>().defaultTargetFrameRate = 30;
		rate.SetActive(true);
		Assert.Equal(30, Application.targetFrameRate);
		var label = Make("FPS", typeof(LabelFPS)).GetComponent<UILabel>();
		var bone = Make("Antenna", typeof(RigidBone)).transform;
		var placed = Make("Button", typeof(FuckingButtonPositionHackBullshit));
		placed.GetComponent<FuckingButtonPositionHackBullshit>().whereTheFuckToPutIt = new Vector3(100f, -40f, 0f);

		Host.RunFor(0.6f);
		Assert.InRange(int.Parse(label.text), 49, 50);
		Assert.Equal(new Vector3(100f, -40f, 0f), placed.transform.localPosition);
		bone.localPosition = Vector3.one;
		bone.localRotation = Quaternion.Euler(0f, 90f, 0f);
		Host.Frame();
		Assert.Equal(Vector3.zero, bone.localPosition);
		Assert.Equal(Quaternion.identity, bone.localRotation);
		Assert.Empty(errors);
	}

	// J42: items are equipped at start, a random item button equips one of the database's, and a pressed test button logs
	[Fact]
	public void TheInventoryExampleEquipsItems()
	{
		var logs = new List<string>();
		Application.RegisterLogCallback((text, trace, type) => logs.Add(type + " " + text));
		var db = Make("Database").AddComponent<InvDatabase>();
		var sword = new InvBaseItem { id = 1, slot = InvBaseItem.Slot.Weapon, minItemLevel = 5, maxItemLevel = 10 };
		db.items.Add(sword);
		db.items.Add(new InvBaseItem { id = 2, slot = InvBaseItem.Slot.Head, minItemLevel = 1, maxItemLevel = 3 });
		var hero = Make("Hero", typeof(InvEquipment), typeof(EquipItems));
		hero.GetComponent<EquipItems>().itemIDs = new[] { 1, 9 };
		var equipment = hero.GetComponent<InvEquipment>();

		Host.Frame();
		InvGameItem worn = equipment.GetItem(InvBaseItem.Slot.Weapon);
		Assert.Same(sword, worn.baseItem);
		Assert.InRange(worn.itemLevel, 5, 10);
		Assert.Null(hero.GetComponent<EquipItems>());
		Assert.Equal(new[] { "Warning Can't resolve the item ID of 9" }, logs);

		var random = Make("RandomItemButton").AddComponent<EquipRandomItem>();
		random.equipment = equipment;
		random.SendMessage("OnClick");
		Assert.True(equipment.GetItem(InvBaseItem.Slot.Weapon) != worn || equipment.GetItem(InvBaseItem.Slot.Head) != null);

		Make("TestButton", typeof(ButtonPressTest)).SendMessage("OnPress", true);
		Assert.Equal("Log ButtonPressTest::OnPress", logs[logs.Count - 1]);
	}

	// the editor's free purchase stub is never installed in the player: no purchase facilitator after launch
	[Fact]
	public void ThePlayerKeepsTheEditorPurchaseStubOut()
	{
		Assert.True(Boot());
		Assert.Null(VirtualGoodsManager.instance.PurchaseFacilitator);
		Assert.Null(PurchaseFacilitator.instance);
		Assert.Empty(errors);
	}
}
