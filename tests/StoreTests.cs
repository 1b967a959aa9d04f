using System.IO;
using System.Linq;
using PlayHaven;
using UnityEngine;
using VirtualGoodsFramework;
using Xunit;

public class StoreTests : GameTest
{
	// the remote catalogue patch the tests serve from a file: a new currency and goods priced in it (one price names its
	// cost first), a changed price
	const string Patch = "<vgf><currency name=\"medals\"><startAmount>1</startAmount></currency>"
		+ "<consumableProduct id=\"health_kit_pack\"><realLifePrice>$0.49</realLifePrice></consumableProduct>"
		+ "<goods><good id=\"medal_case\"><category>awards</category>"
		+ "<prices><price><currency>medals</currency><cost>1</cost></price></prices>"
		+ "<resources><resource><name>label</name><path>MEDAL CASE</path><type>StringData</type></resource></resources></good>"
		+ "<good id=\"ration\"><consumable>true</consumable><initialQuantity>0</initialQuantity><maxQuantity>0</maxQuantity>"
		+ "<startAutoAcquisition>OnLoad</startAutoAcquisition><acquisitionUnit>RealTime</acquisitionUnit><acquisitionInterval>1</acquisitionInterval>"
		+ "<prices><price><cost>2</cost><currency>medals</currency></price></prices></good></goods></vgf>";

	// the boot scene with VirtualGoodsManager.remoteXMLDataURL pointed at the patch (read by Bootstrap after the scene woke)
	bool BootPatched()
	{
		string file = Path.Combine(dataPath, "vgf-patch.xml");
		File.WriteAllText(file, Patch);
		return Boot(() => VirtualGoodsManager.instance.remoteXMLDataURL = "file://" + file);
	}

	// J11: the shipped catalogue, then the remote patch: lookups, prices, categories and resources
	[Fact]
	public void TheCatalogueIsBuiltAndPatchedFromTheRemoteCopy()
	{
		Assert.True(BootPatched());
		var vgm = VirtualGoodsManager.instance;
		Assert.Equal("$0.49", vgm.FindConsumableProductById("health_kit_pack").realLifePrice);
		Assert.Equal("5", vgm.FindConsumableProductById("health_kit_pack").quantity);
		Assert.Equal("credits", vgm.FindCurrencyProductById("credits_pack").currencyName);
		Assert.Equal("lasersight", vgm.FindNonConsumableProductById("lasersight_unlock").goodId);
		Assert.Equal("tokens", vgm.FindConversionByName("credits_to_tokens").toCurrency);
		VirtualGood medal = vgm.FindGoodsByCategory("awards", false).Single();
		Assert.Equal("MEDAL CASE", vgm.FindDataResourceByName("medal_case", "label"));
		Assert.Equal(2, vgm.FindGoodByName("ration").prices.Single(p => p.currency == "medals").cost);
		VirtualCurrency medals = vgm.FindCurrencyByName("medals");
		Assert.True(medal.CanAfford("medals"));
		medals.Spend(medal.Buy("medals"));
		Assert.Equal(0, medals.Amount);
		Assert.Equal(1, medal.quantity);
		medals.Award(2);
		Assert.Equal(2, medals.Amount);

		// a good a scene holds, whose resources come in a bundle fetched when it wakes
		string file = Path.Combine(dataPath, "skins.unity3d");
		File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
		GameObject skins = Asleep("skins");
		var bundle = skins.AddComponent<VirtualGoodBundle>();
		bundle.id = "skins";
		bundle.assetBundleURL = "file://" + file;
		bundle.whenToFetch = VirtualGoodBundle.FetchType.Awake;
		skins.SetActive(true);
		Host.RunFrames(2);
		Assert.True(((VirtualGoodBundle)vgm.FindGoodByName("skins")).IsLoaded);
		Assert.Empty(errors);

		// a bundle named by its path alone, which the device build asks for as it stands: the failed load is reported
		bundle.Unload();
		bundle.assetBundleURL = "skins.unity3d";
		bundle.Fetch();
		Host.RunFrames(2);
		Assert.False(bundle.IsLoaded);
		Assert.Equal(new[] { "could not load virtual good asset bundle" }, errors);
	}

	// J13: goods and currencies keep what they are given and spent across a restart; a conversion trades credits for tokens
	[Fact]
	public void GoodsAndCurrenciesAreKeptAcrossARestart()
	{
		Assert.True(Boot());
		var vgm = VirtualGoodsManager.instance;
		vgm.FindGoodByName("stim_kit").Give(3);
		vgm.FindGoodByName("stim_kit").Spend(1);
		vgm.FindCurrencyByName("credits").Award(250);
		Assert.True(vgm.FindConversionByName("credits_to_tokens").Convert(0));
		Host.Reset(dataPath);
		Listen();

		Assert.True(Boot());
		vgm = VirtualGoodsManager.instance;
		Assert.Equal(2, vgm.FindGoodByName("stim_kit").quantity);
		Assert.Equal(150, vgm.FindCurrencyByName("credits").Amount);
		Assert.Equal(1, vgm.FindCurrencyByName("tokens").Amount);
		Assert.Empty(errors);
	}

	// J13: a balance set lower is lowered; a conversion that the target's maximum refuses says it was not made; a RealTime
	// currency loaded for the first time in a running game starts earning from nothing
	[Fact]
	public void CurrencyBalancesChangeOnlyAsAsked()
	{
		Assert.True(Boot());
		var vgm = VirtualGoodsManager.instance;
		VirtualCurrency credits = vgm.FindCurrencyByName("credits");
		credits.Award(250);
		credits.Amount = 220;
		Assert.Equal(220, credits.Amount);
		vgm.FindCurrencyByName("tokens").absoluteMax = 2;
		VirtualCurrencyConversion conversion = vgm.FindConversionByName("credits_to_tokens");
		Assert.True(conversion.Convert(0));
		Assert.False(conversion.Convert(0));
		Assert.Equal(120, credits.Amount);
		Assert.True(Time.time > 0f);
		var stars = new VirtualCurrency { name = "stars", startAutoAquisition = VirtualCurrency.StartAutoAquisition.OnLoad, acquisitionInterval = 60f, autoAcquisitionAmount = 1 };
		stars.Manager = vgm;
		stars.Load();
		stars.StepAutoAcquisition();
		Assert.Equal(0, stars.Amount);
		Assert.Empty(errors);
	}

	// J13: a RealTime good earns while the game runs, and on the next launch for the time the game was closed
	[Fact]
	public void ARealTimeGoodEarnsWhileRunningAndWhileClosed()
	{
		Assert.True(BootPatched());
		VirtualGood ration = VirtualGoodsManager.instance.FindGoodByName("ration");
		int before = ration.quantity;
		Host.RunFor(1.1f);
		Assert.Equal(before + 1, ration.quantity);
		Host.Reset(dataPath);
		Listen();
		System.Threading.Thread.Sleep(2000);

		Assert.True(BootPatched());
		Assert.True(VirtualGoodsManager.instance.FindGoodByName("ration").quantity >= before + 3);
		Assert.Empty(errors);
	}

	// the armory store of the menu scene: its item panel holding the reference row, an atlas with each product's icon
	static ArmoryStoreManager Store()
	{
		var vgm = VirtualGoodsManager.instance;
		var atlas = Make("Atlas", typeof(UIAtlas)).GetComponent<UIAtlas>();
		foreach (string icon in vgm.nonConsumableProducts.Select(p => "item-" + p.goodId).Concat(vgm.consumableProducts.Select(p => p.isMulti ? "survivalkit" : "item-" + p.goodId)))
		{
			atlas.spriteList.Add(new UIAtlas.Sprite { name = icon, outer = new Rect(0f, 0f, 64f, 64f) });
		}
		GameObject go = Asleep("Armory Store");
		var store = go.AddComponent<ArmoryStoreManager>();
		store.draggablePanel = Child<UIDraggablePanel>(go, "Item Panel");
		store.buyAudioSource = Child<AudioSource>(go, "Buy Sound");
		store.backButton = Child<UIButton>(go, "Back");
		store.statusLabel = Child<UILabel>(go, "Status");
		var item = Child<ArmoryStoreItem>(store.draggablePanel.gameObject, "Item");
		item.titleLabel = Child<UILabel>(item.gameObject, "Title");
		item.descriptionLabel = Child<UILabel>(item.gameObject, "Description");
		item.buttonLabel = Child<UILabel>(item.gameObject, "Price");
		item.iconSprite = Child<UISprite>(item.gameObject, "Icon");
		item.iconSprite.atlas = atlas;
		item.button = Child<UIButton>(item.gameObject, "Buy");
		item.button.gameObject.AddComponent<BoxCollider>();
		item.button.gameObject.AddComponent<ArmoryStoreButton>().manager = store;
		item.colliders = new Collider[] { item.button.collider };
		store.referenceItem = item.gameObject;
		go.SetActive(true);
		return store;
	}

	// the menu scene's controller, holding the store
	static MenuController Menu(ArmoryStoreManager store)
	{
		MenuController menu = MenuScene();
		menu.armoryStoreManager = store;
		menu.gameObject.SetActive(true);
		return menu;
	}

	// J12: Armory from the main menu, then BUY on the bioscanner: unpaid it fails and gives nothing; paid it is given, saved and OWNED
	[Fact]
	public void TheArmoryStoreSellsOnlyWhatBillingPaysFor()
	{
		Assert.True(Boot());
		ArmoryStoreManager store = Store();
		var button = Make("Armory Button", typeof(ButtonArmory)).GetComponent<ButtonArmory>();
		button.menuController = Menu(store);
		Host.RunFor(4f);
		button.SendMessage("OnPress", false);
		Host.RunFor(1.5f);
		var row = GameObject.Find("bioscanner_unlock").GetComponent<ArmoryStoreItem>();
		VirtualGood scanner = VirtualGoodsManager.instance.FindGoodByName("bioscanner");

		row.button.SendMessage("OnPress", false);
		Host.RunFrames(3);
		Assert.Equal("PURCHASE FAILED\n\nThe purchase was not paid", store.statusLabel.text);
		Assert.Equal(0, scanner.quantity);
		Host.RunFor(2.5f);
		Assert.True(store.backButton.isEnabled);
		try
		{
			IABAndroid.cancelled = true;
			row.button.SendMessage("OnPress", false);
			Host.RunFrames(3);
			Assert.Equal("PURCHASE CANCELLED", store.statusLabel.text);
			Host.RunFor(2.5f);
			IABAndroid.paid = true;
			row.button.SendMessage("OnPress", false);
			Host.RunFrames(3);
		}
		finally
		{
			IABAndroid.paid = IABAndroid.cancelled = false;
		}
		Assert.Equal("PURCHASE SUCCESSFUL!", store.statusLabel.text);
		Assert.Equal("OWNED", row.buttonLabel.text);
		Assert.Equal(1, scanner.quantity);
		Assert.Contains("<quantity>1</quantity>", File.ReadAllText(Path.Combine(dataPath, "GameData", "vg-item-bioscanner")));
		ArmoryStoreManager again = Store();
		Host.Frame();
		Assert.Equal(new[] { "lasersight_unlock" }, again.GetComponentsInChildren<ArmoryStoreButton>().Where(b => b.nonConsumable).Select(b => b.productId));
		Assert.Empty(errors);
	}

	// a restore of earlier purchases, asked twice and finding none, leaves a later purchase given once
	[Fact]
	public void APurchaseAfterARestoreIsGivenOnce()
	{
		Assert.True(Boot());
		var vgm = VirtualGoodsManager.instance;
		vgm.RestorePreviousPurchases();
		vgm.RestorePreviousPurchases();
		Host.RunFrames(2);
		try
		{
			IABAndroid.paid = true;
			vgm.PurchaseConsumableProduct("health_kit_pack");
			Host.RunFrames(2);
		}
		finally
		{
			IABAndroid.paid = false;
		}
		Assert.Equal(5, vgm.FindGoodByName("health_kit").quantity);
		Assert.Empty(errors);
	}

	// J14: a PlayHaven unit offers the credits pack in a menu loaded for the second time: unpaid the resolution is an
	// error and no credits come; paid they come once
	[Fact]
	public void AnOfferedPurchaseGoesThroughBillingAndIsResolved()
	{
		Assert.True(Boot());
		Make("PlayHaven IAP", typeof(PlayHavenIAPPurchaseHandler));
		Application.LoadLevel("menu");
		Host.Frame();
		MainCamera();
		Make("PlayHaven IAP", typeof(PlayHavenIAPPurchaseHandler));
		PlayHavenManager playHaven = PlayHavenManager.instance;
		VirtualCurrency credits = VirtualGoodsManager.instance.FindCurrencyByName("credits");

		playHaven.PresentPurchase(1, new Purchase { productIdentifier = "credits_pack", quantity = 1 });
		Host.RunFrames(3);
		Assert.Equal(0, credits.Amount);
		try
		{
			IABAndroid.paid = true;
			playHaven.PresentPurchase(2, new Purchase { productIdentifier = "credits_pack", quantity = 1 });
			Host.RunFrames(3);
		}
		finally
		{
			IABAndroid.paid = false;
		}
		Assert.Equal(500, credits.Amount);
		Assert.Equal(new[] { PurchaseResolution.Error, PurchaseResolution.Complete }, playHaven.resolutionsReported);
		Assert.Equal(new[] { PurchaseResolution.Error, PurchaseResolution.Complete }, playHaven.purchasesTracked.Select(p => p.Value));
		Assert.Empty(errors);
	}

	// J14: the player walks into a reward placement, which asks for its unit; the reward the unit gives is handed over
	[Fact]
	public void ARewardPlacementGivesItsRewardWhenThePlayerWalksIn()
	{
		Assert.True(Boot());
		GameObject spot = Asleep("Reward Spot");
		spot.AddComponent<BoxCollider>().isTrigger = true;
		spot.AddComponent<PlayHavenContentRequester>().placement = "level_reward";
		spot.AddComponent<PlayHavenPlacementWithRewardRequest>();
		spot.SetActive(true);
		var player = Make("Player", typeof(CharacterController));
		player.transform.position = new Vector3(0f, 0f, -5f);
		Host.RunFrames(2);
		player.GetComponent<CharacterController>().Move(new Vector3(0f, 0f, 5f));
		Host.RunFrames(2);

		PlayHavenManager playHaven = PlayHavenManager.instance;
		Assert.Equal("level_reward", playHaven.placementsRequested.Last());
		playHaven.GiveReward(playHaven.placementsRequested.Count, new Reward { name = "health_kit", quantity = 2 });
		Assert.Equal(2, VirtualGoodsManager.instance.FindGoodByName("health_kit").quantity);
		Assert.Empty(errors);
	}

	// a scene object with a PlayHaven handler; its requester asks for the placement of the object's name
	static GameObject Placement<T>(string placement) where T : Component
	{
		GameObject go = Asleep(placement, typeof(T));
		go.GetComponent<PlayHavenContentRequester>().placement = placement;
		go.SetActive(true);
		return go;
	}

	// J14: the handlers ask for their placements on their events: an enemy's death signal, the player holding a switch
	// until it turns off, the exit's signal
	[Fact]
	public void TheHandlersAskForTheirPlacementsOnTheirEvents()
	{
		Assert.True(Boot());
		var enemy = Make("Enemy", typeof(Stats)).GetComponent<Stats>();
		enemy.dieSignals.receivers = new[] { new ReceiverItem { receiver = Placement<PlayHavenEnemyKilledHandler>("enemy_killed"), action = "Killed" } };
		var exit = Make("Exit", typeof(BoxCollider), typeof(TriggerSignalSender));
		exit.collider.isTrigger = true;
		exit.transform.position = new Vector3(10f, 0f, 0f);
		exit.GetComponent<TriggerSignalSender>().signals.receivers = new[] { new ReceiverItem { receiver = Placement<PlayHavenLevelFinishedHandler>("level_finished"), action = "LevelFinished" } };
		var circuit = Make("Circuit", typeof(Circuit)).GetComponent<Circuit>();
		circuit.startActive = true;
		circuit.nodes.Add(Make("Switch", typeof(BoxCollider), typeof(Switch)).GetComponent<Switch>());
		circuit.nodes[0].collider.isTrigger = true;
		circuit.nodes[0].transform.position = new Vector3(-10f, 0f, 0f);
		Placement<PlayHavenSwitchHandler>("switch_off");
		var player = Make("Player", typeof(CharacterController));
		player.tag = "Player";
		Host.RunFrames(2);

		enemy.OnDamage(1000f, Vector3.zero, WeaponType.Ballistic);
		player.GetComponent<CharacterController>().Move(new Vector3(-10f, 0f, 0f));
		Host.RunFor(2.5f);
		player.GetComponent<CharacterController>().Move(new Vector3(20f, 0f, 0f));
		Host.RunFrames(2);

		Assert.Equal(new[] { "enemy_killed", "switch_off", "level_finished" }, PlayHavenManager.instance.placementsRequested);
		Assert.Empty(errors);
	}

	// J15: a content bundle comes from the endpoint folder with its events; a missing one takes the failure path
	[Fact]
	public void AContentBundleIsLoadedAndAMissingOneFails()
	{
		string folder = Path.Combine(dataPath, "bundles");
		Directory.CreateDirectory(Path.Combine(folder, "Android", "1"));
		File.WriteAllBytes(Path.Combine(folder, "Android", "1", "levelpack1.unity3d"), new byte[] { 1, 2, 3 });
		GameObject go = Asleep("Content");
		var abm = go.AddComponent<AssetBundleManager>();
		abm.baseEndpointURL = "file://" + folder;
		abm.assets = new[] { new AssetBundleManager.Asset { name = "levelpack1", version = 1 }, new AssetBundleManager.Asset { name = "levelpack2", version = 1 } };
		go.AddComponent<ContentManager>();
		go.SetActive(true);
		var seen = new System.Collections.Generic.List<string>();
		ContentManager.ContentManagerWWWHandler started = (a, www) => seen.Add("started " + a.name);
		ContentManager.ContentManagerHandler completed = a => seen.Add("completed " + a.name);
		ContentManager.ContentManagerFailedHandler failed = (a, e) => seen.Add("failed " + a.name);
		ContentManager.OnAssetLoadStarted += started;
		ContentManager.OnAssetLoadCompleted += completed;
		ContentManager.OnAssetLoadFailed += failed;
		AssetBundleManager.Asset pack = abm.FindAssetByName("levelpack1");
		try
		{
			Assert.True(ContentManager.Instance.Load("levelpack1"));
			Host.RunFrames(3);
			Assert.True(pack.IsLoaded && abm.IsAssetCached("levelpack1"));
			pack.Unload(true);
			File.Delete(Path.Combine(folder, "Android", "1", "levelpack1.unity3d"));
			Assert.True(ContentManager.Instance.Load("levelpack1"));
			Host.RunFrames(3);
			Assert.True(ContentManager.Instance.Load("levelpack2"));
			Host.RunFrames(3);
		}
		finally
		{
			ContentManager.OnAssetLoadStarted -= started;
			ContentManager.OnAssetLoadCompleted -= completed;
			ContentManager.OnAssetLoadFailed -= failed;
		}
		Assert.Equal(new[] { "started levelpack1", "completed levelpack1", "started levelpack1", "completed levelpack1", "started levelpack2", "failed levelpack2" }, seen);
		Assert.True(pack.IsLoaded);
		Assert.False(abm.FindAssetByName("levelpack2").IsLoaded);
		Assert.Contains("levelpack2.unity3d", errors.Single());
	}
}
