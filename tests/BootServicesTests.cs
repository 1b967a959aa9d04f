using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootServicesTests : GameTest
{
	// J02: the Android switches of the downloaded configuration decide which networks the menu's ad objects ask
	[Fact]
	public void DownloadedAdSwitchesDecideWhichNetworksAreAsked()
	{
		string file = Path.Combine(dataPath, "adnetworks.xml");
		File.WriteAllText(file, "<adnetworks><playhaven enabled_ios=\"true\" enabled_android=\"false\"/>"
			+ "<chartboost enabled_ios=\"false\" enabled_android=\"true\"/><flurry enabled_ios=\"true\" enabled_android=\"false\"/>"
			+ "<tapjoy enabled_ios=\"false\" enabled_android=\"true\"/></adnetworks>");
		int cached = Count(ChartBoostAndroid.log.calls, "cacheInterstitial(launch)");
		int shown = Count(ChartBoostAndroid.log.calls, "showInterstitial(menu)");
		int asked = Count(TapjoyAndroid.log.calls, "getFullScreenAd()");

		Assert.True(Boot(() => AdNetworkManager.Instance.configurationEndpoint = "file://" + file));
		var ads = MenuAds("menu");

		Assert.Equal(cached + 1, Count(ChartBoostAndroid.log.calls, "cacheInterstitial(launch)"));
		Assert.Equal(shown + 1, Count(ChartBoostAndroid.log.calls, "showInterstitial(menu)"));
		Assert.Equal(asked + 1, Count(TapjoyAndroid.log.calls, "getFullScreenAd()"));
		Assert.DoesNotContain("launch", PlayHavenManager.instance.placementsRequested);
		Assert.Empty(errors);
	}

	// a configuration that can't be read leaves the scene's switches: PlayHaven asked, Chartboost not
	[Fact]
	public void AnUnreachableAdConfigurationLeavesTheDefaults()
	{
		int shown = Count(ChartBoostAndroid.log.calls, "showInterstitial(menu)");
		Assert.True(Boot(() => AdNetworkManager.Instance.configurationEndpoint = "file://" + Path.Combine(dataPath, "missing.xml")));
		MenuAds("menu");

		Assert.Contains("launch", PlayHavenManager.instance.placementsRequested);
		Assert.Equal(shown, Count(ChartBoostAndroid.log.calls, "showInterstitial(menu)"));
		Assert.Single(errors);
	}

	// J03: the progress the player keeps (preferences) and the settings (the Player0 record) are read by the next launch
	[Fact]
	public void SavedProgressAndSettingsAreReadBackAfterARestart()
	{
		Assert.True(Boot());
		DataManager dm = DataManager.instance;
		dm.SetInt("level", 4);
		dm.SetInt("xp", 1250);
		dm.SetInt("generation", 2);
		dm.SetInt("heads", 7);
		dm.SetString("progress", "bloodbath");
		dm.MusicVolume = 0.25f;
		dm.MusicDisabled = true;
		Restart();

		dm = DataManager.instance;
		Assert.Equal(new[] { 4, 1250, 2, 7 }, new[] { dm.GetInt("level"), dm.GetInt("xp"), dm.GetInt("generation"), dm.GetInt("heads") });
		Assert.Equal("bloodbath", dm.GetString("progress"));
		Assert.Equal(0.25f, dm.MusicVolume);
		Assert.True(dm.MusicDisabled);
		Assert.Empty(errors);
	}

	// a GameData record edited behind its CRC header is refused: the next launch starts that record afresh
	[Fact]
	public void AnEditedGameDataRecordIsRefused()
	{
		Assert.True(Boot());
		DataManager.instance.MusicVolume = 0.25f;
		Host.Reset(dataPath);
		string file = Path.Combine(dataPath, "GameData", "Player0");
		string[] lines = File.ReadAllLines(file);
		File.WriteAllText(file, lines[0] + "\n" + lines[1].Replace("<musicVolume>0.25<", "<musicVolume>1<"));
		Listen();
		Assert.True(Boot());

		Assert.Equal(0.5f, DataManager.instance.MusicVolume);
		lines = File.ReadAllLines(file);
		Assert.True(CRC32.IsValidData(lines[1], lines[0]));
	}

	// each profile keeps its settings under its own key; ActivateProfile reads the chosen one
	[Fact]
	public void ActivateProfileReadsThatProfilesSettings()
	{
		Assert.True(Boot());
		DataManager dm = DataManager.instance;
		dm.MusicVolume = 0.25f;
		dm.SavePlayer();
		dm.ActivateProfile(1);
		dm.MusicVolume = 0.75f;
		dm.SavePlayer();

		dm.ActivateProfile(0);
		Assert.Equal(0.25f, dm.MusicVolume);
		dm.ActivateProfile(1);
		Assert.Equal(0.75f, dm.MusicVolume);
	}

	// ResetProgress drops the progress state, also for the save the quit makes and for the next launch
	[Fact]
	public void ResetProgressClearsTheStateForGood()
	{
		DataManager dm = HoldDataManager();
		dm.State.SetMechanicsData("door-armory", "open");
		dm.SaveProgress();
		Host.Reset(dataPath);
		Listen();
		dm = HoldDataManager();
		Assert.Equal("open", dm.State.GetMechanicsData("door-armory"));

		dm.ResetProgress();
		Assert.Equal("", dm.State.GetMechanicsData("door-armory"));
		Host.Reset(dataPath);
		Listen();
		Assert.Equal("", HoldDataManager().State.GetMechanicsData("door-armory"));
		Assert.Empty(errors);
	}

	// saved text comes back whole: a blob over several lines, the player's mechanics and achievement data holding colons
	[Fact]
	public void SavedTextComesBackWhole()
	{
		DataManager dm = HoldDataManager();
		dm.SetData("notes", "first\nsecond");
		dm.Player.SetMechanicsData("door-hq", "open:2");
		dm.Player.SetAchievementData("kills", "12:40:3");
		dm.SavePlayer();
		Host.Reset(dataPath);
		Listen();

		dm = HoldDataManager();
		Assert.Equal("first\nsecond", dm.GetData("notes"));
		Assert.Equal(new[] { "first", "second" }, DataManager.ReadFromGameDataAsLines("notes").Skip(1));
		Assert.Equal("open:2", dm.Player.GetMechanicsData("door-hq"));
		Assert.Equal("12:40:3", dm.Player.GetAchievementData("kills"));
		Assert.Empty(errors);
	}

	// J04: Localized writes its tag's text into a label and LocalizedMethod into a LocalizedBehaviour's Text; no tag gives brokenText
	[Fact]
	public void LocalizedComponentsWriteTheirTagsText()
	{
		Assert.True(Boot());
		var label = Asleep("PlayLabel", typeof(UILabel), typeof(Localized));
		label.GetComponent<Localized>().component = label.GetComponent<UILabel>();
		label.GetComponent<Localized>().tag = LocalizedTags.Text.Play;
		var back = Asleep("BackText", typeof(LocalizedBehaviour), typeof(LocalizedMethod));
		back.GetComponent<LocalizedMethod>().component = back.GetComponent<LocalizedBehaviour>();
		back.GetComponent<LocalizedMethod>().method = "Text";
		back.GetComponent<LocalizedMethod>().tag = LocalizedTags.Text.Back;
		var untagged = Asleep("Untagged", typeof(TextMesh), typeof(Localized));
		foreach (var go in new[] { label, back, untagged }) go.SetActive(true);
		Host.Frame();

		Assert.Equal("PLAY", label.GetComponent<UILabel>().text);
		Assert.Equal("BACK", back.GetComponent<LocalizedBehaviour>().Text);
		Assert.Equal("????", untagged.GetComponent<TextMesh>().text);
		Assert.Empty(errors);
	}

	// a language with no table is reported, and its texts come from the fallback language
	[Fact]
	public void AMissingLanguageTableFallsBackToTheFallbackLanguage()
	{
		var go = Asleep("LocalizationManager", typeof(LocalizationManager));
		go.GetComponent<LocalizationManager>().forceLanguage = "xx";
		go.SetActive(true);

		Assert.Equal("OPTIONS", LocalizationManager.instance.Get(LocalizedTags.Text.Options));
		Assert.Equal(new[] { "Cannot locate localization file: xx" }, errors);
	}

	// J05: the release build starts Flurry at launch; a health kit used from the HUD reaches Flurry with its parameters
	// and the play log file under GameData
	[Fact]
	public void AnalyticsReachFlurryAndThePlayLog()
	{
		int sessions = Count(FlurryAndroid.log.calls, "onStartSession(YOUR_FLURRY_API_KEY)");
		int consumed = Count(FlurryAndroid.log.calls, "logEvent(product_consumed, {product=health_kit, quantity=1}, false)");
		Assert.True(Boot());
		Assert.Equal(sessions + 1, Count(FlurryAndroid.log.calls, "onStartSession(YOUR_FLURRY_API_KEY)"));
		VirtualGoodsManager.instance.FindGoodByName("health_kit").Give(2);
		var player = Asleep("Player", typeof(PlayerAnalytics));
		player.GetComponent<PlayerAnalytics>().infiniteBuffs = false;
		player.GetComponent<Stats>().health = 40f;
		player.SetActive(true);
		var button = Make("HealthKitButton", typeof(UIButton), typeof(UILabel), typeof(ButtonUseVitalityKit));
		button.GetComponent<ButtonUseVitalityKit>().quantityButton = button.GetComponent<UIButton>();
		button.GetComponent<ButtonUseVitalityKit>().quantityLabel = button.GetComponent<UILabel>();

		button.SendMessage("OnPress", true);

		Assert.Equal(consumed + 1, Count(FlurryAndroid.log.calls, "logEvent(product_consumed, {product=health_kit, quantity=1}, false)"));
		string log = File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "GameData"), "playeranalytics-*.log").Single());
		Assert.Contains("health:90", log);
		Assert.Contains("kit:health", log);
		AnalyticsFacilitator.instance.CommitLoggedEvent(AnalyticsFacilitator.EventClass.Error, "crash", null);
		Assert.Equal("onError(crash, null, unknown)", FlurryAndroid.log.calls.Last());
		Assert.Empty(errors);
	}

	// an AnalyticEvent set as timed starts its Flurry event when it wakes and ends it when it is destroyed
	[Fact]
	public void ATimedAnalyticEventEndsWhenItsObjectIsDestroyed()
	{
		Assert.True(Boot());
		var go = Asleep("MenuVisit", typeof(AnalyticEvent));
		go.GetComponent<AnalyticEvent>().marker = "menu_visit";
		go.GetComponent<AnalyticEvent>().type = AnalyticEvent.AnalyticEventType.Timed;
		int started = Count(FlurryAndroid.log.calls, "logEvent(menu_visit, true)");
		int ended = Count(FlurryAndroid.log.calls, "endTimedEvent(menu_visit)");
		go.SetActive(true);
		Assert.Equal(started + 1, Count(FlurryAndroid.log.calls, "logEvent(menu_visit, true)"));

		Object.Destroy(go);
		Host.Frame();
		Assert.Equal(ended + 1, Count(FlurryAndroid.log.calls, "endTimedEvent(menu_visit)"));
	}

	// the menu's ad objects, started
	static GameObject MenuAds(string location)
	{
		var ads = Make("Ads", typeof(ChartBoostShowInterstitial), typeof(TapJoyShowInterstitial), typeof(FlurryAdsShowInterstitial), typeof(PlayHavenLaunchPlacement));
		ads.GetComponent<ChartBoostShowInterstitial>().location = location;
		ads.GetComponent<PlayHavenContentRequester>().placement = "launch";
		Host.Frame();
		return ads;
	}

	// a scene's DataManager that keeps progress mechanics
	static DataManager HoldDataManager()
	{
		var go = Asleep("DataManager", typeof(DataManager));
		go.GetComponent<DataManager>().numStateMechanicsKeys = 4;
		go.GetComponent<DataManager>().numPlayerMechanicsKeys = 4;
		go.GetComponent<DataManager>().numAchievementKeys = 4;
		go.SetActive(true);
		return go.GetComponent<DataManager>();
	}

	void Restart()
	{
		Host.Reset(dataPath);
		Listen();
		Assert.True(Boot());
	}

	static int Count(System.Collections.Generic.IEnumerable<string> calls, string call)
	{
		return calls.Count(c => c == call);
	}
}
