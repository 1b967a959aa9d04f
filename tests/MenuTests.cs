using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayHavenAdmin;
using UnityEngine;
using Xunit;

// The main menu (J06-J10). After the boot, the test builds what the "menu" level holds: the panels, faded in and out by their
// tweens, with their buttons, and MenuController with the fields the scene sets. A button is pressed as UICamera sends a
// touch (OnPress down and up, then OnClick) to the collider it finds, while the UI camera is on.
public class MenuTests : GameTest
{
	MenuController menu;
	UICamera uiCamera;
	AssetBundleManager.Asset[] packs;
	Textfield userField, passwordField;

	// J06: each menu button opens its panel and Back returns to the main menu (the developer panel returns to help)
	[Fact]
	public void MenuButtonsOpenTheirPanelsAndBackReturnsToMain()
	{
		Assert.True(Boot());
		Launch();
		Assert.True(Shown(menu.mainRoot));
		Visit(On<ButtonArmory>(menu.mainRoot), menu.armoryRoot);
		Visit(On<ButtonOptions>(menu.mainRoot), menu.optionsRoot);
		Visit(On<ButtonMultiplayer>(menu.mainRoot), menu.multiplayerRoot);

		Go(On<ButtonHelp>(menu.mainRoot));
		Assert.True(Shown(menu.helpRoot) && Hidden(menu.mainRoot));
		Go(On<ButtonDebug>(menu.helpRoot));
		Assert.True(Shown(menu.developerRoot) && Hidden(menu.helpRoot));
		Go(On<ButtonBack>(menu.developerRoot));
		Assert.True(Shown(menu.helpRoot) && Hidden(menu.developerRoot));
		Go(On<ButtonBack>(menu.helpRoot));
		Assert.True(Shown(menu.mainRoot) && Hidden(menu.helpRoot));
		Assert.Empty(errors);
	}

	// J07: a first Play shows the intro with the generation; New Game then loads the first mission, with no download
	[Fact]
	public void PlayShowsTheIntroAndNewGameLoadsTheFirstMission()
	{
		Assert.True(Boot());
		DataManager.instance.SetInt("generation", 2);
		Launch();
		Press(On<ButtonPlay>(menu.mainRoot));
		Assert.True(Host.RunUntil(() => Shown(menu.newGameRoot), 5f));
		Assert.True(Hidden(menu.mainRoot));
		Assert.Equal("GENERATION 2", menu.newGameGenerationLabel.text);

		Press(On<ButtonNewGame>(menu.newGameRoot));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "infiltration", 10f));
		Assert.False(packs[0].IsLoaded);
		Assert.Empty(errors);
	}

	// a saved mission beyond the two built in waits for "levelpack1", whose download the loading panel shows
	[Fact]
	public void ContinuingALaterMissionDownloadsTheLevelPackFirst()
	{
		Assert.True(Boot());
		DataManager.instance.SetString("progress", "warehouse");
		DataManager.instance.SetInt("showIntro", 0);
		Launch();
		Press(On<ButtonPlay>(menu.mainRoot));
		var seen = new List<string>();
		Assert.True(Host.RunUntil(() =>
		{
			seen.Add(menu.loadingLabel.text + " " + menu.loadingProgressLabel.text);
			return Application.loadedLevelName == "warehouse";
		}, 15f));
		Assert.Contains("DOWNLOADING " + string.Format("{0:#0.00}%", 0f), seen);
		Assert.True(packs[0].IsLoaded);
		Assert.Empty(errors);
	}

	// J08: difficulty, graphics quality, the thumbpads' visibility and height are applied and kept for the missions
	[Fact]
	public void OptionsAreAppliedAndSaved()
	{
		Assert.True(Boot());
		Launch();
		Go(On<ButtonOptions>(menu.mainRoot));
		var difficulty = On<ButtonDifficulty>(menu.optionsRoot);
		Assert.Equal("NORMAL", difficulty.difficultyValueLabel.text);
		Press(difficulty);
		Assert.Equal("HARD", difficulty.difficultyValueLabel.text);
		Assert.Equal((int)Player.Difficulty.Hard, PlayerPrefs.GetInt("difficulty"));

		var quality = On<ButtonGraphicsQuality>(menu.optionsRoot);
		Assert.Equal("SIMPLE", quality.valueLabel.text);
		for (int i = 0; i < 3; i++) Press(quality);
		Assert.Equal("FANTASTIC", quality.valueLabel.text);
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.Equal(5, PlayerPrefs.GetInt(QualityManager.KEY_GRAPHIC_SETTING));
		Assert.Equal(int.MaxValue, Shader.globalMaximumLOD);
		Assert.True(Make("Sun", typeof(DirectionalLightDisabler)).light.enabled);
		Press(quality);
		Assert.Equal("FASTEST", quality.valueLabel.text);
		Assert.Equal(200, Shader.globalMaximumLOD);
		Assert.False(Make("Sun", typeof(DirectionalLightDisabler)).light.enabled);
		QualityManager qualityManager = QualityManager.Instance;
		qualityManager.ApplyEffectSetting(qualityManager.NextEffectSetting, false);
		Assert.Equal(QualityManager.EffectSetting.Medium, qualityManager.CurrentEffectSetting);

		Press(On<CheckboxShowThumbpads>(menu.optionsRoot));
		var slider = On<SliderThumbpadPosition>(menu.optionsRoot);
		slider.GetComponent<UISlider>().sliderValue = 1f;
		Assert.Equal(532f, slider.joystickSizer.guiTexture.pixelInset.y);
		Application.LoadLevel("infiltration");
		Host.Frame();
		Assert.Equal(0, PlayerPrefs.GetInt("show-thumbpads", 1));
		Assert.Equal(1f, PlayerPrefs.GetFloat("thumbpad-position"));
		Assert.Equal(532f, Joystick().guiTexture.pixelInset.y);
		Assert.Empty(errors);
	}

	// J08: the thumbpads' height set in the options is kept when the game is quit from the menu (Host.Reset quits first)
	[Fact]
	public void TheThumbpadPositionSurvivesAQuitFromTheMenu()
	{
		Assert.True(Boot());
		Launch();
		Go(On<ButtonOptions>(menu.mainRoot));
		On<SliderThumbpadPosition>(menu.optionsRoot).GetComponent<UISlider>().sliderValue = 0.3f;
		Host.Reset(dataPath);
		Listen();

		Assert.True(Boot());
		Launch();
		Go(On<ButtonOptions>(menu.mainRoot));
		Assert.Equal(0.3f, On<SliderThumbpadPosition>(menu.optionsRoot).GetComponent<UISlider>().sliderValue);
		Assert.Empty(errors);
	}

	// J09: the rate prompt once the menu is up; Facebook, more games and support reach the device and PlayHaven
	[Fact]
	public void SocialButtonsAndTheRatePromptReachTheirServices()
	{
		Assert.True(Boot());
		int mark = EtceteraAndroid.log.calls.Count;
		Launch();
		Press(On<ButtonFacebook>(menu.mainRoot));
		Press(On<ButtonMoreGames>(menu.mainRoot));
		Go(On<ButtonHelp>(menu.mainRoot));
		Press(On<ButtonSupport>(menu.helpRoot));

		List<string> calls = EtceteraAndroid.log.calls.Skip(mark).ToList();
		Assert.Contains(calls, c => c.StartsWith("askForReview(3, 1, 1, Rate ") && c.EndsWith(", com.studio.example, false)"));
		Assert.Contains("showWebView(Studio Name, http://www.facebook.com/examplegamepage)", calls);
		Assert.Contains(calls, c => c.StartsWith("showEmailComposer(support@studio.example, [") && c.EndsWith(", Android] Support Request, , false)"));
		Assert.Equal(new[] { "more_games" }, PlayHavenManager.instance.placementsRequested);
		Assert.False(menu.leaderboardButton.activeSelf);
		Assert.Empty(errors);
	}

	// J10: the developer logs in, the game's PlayHaven keys are applied and saved; an edited key keeps the other; the
	// PlayHaven level loads after its bundle. With no key saved, the key fields show the Android keys in use.
	[Fact]
	public void DeveloperLoginSwitchesThePlayHavenKeysAndLoadsThePlayHavenLevel()
	{
		Assert.True(Boot());
		PlayHavenManager phm = PlayHavenManager.instance;
		phm.token = "ios-token";
		phm.secret = "ios-secret";
		phm.tokenAndroid = "android-token";
		phm.secretAndroid = "android-secret";
		Launch();
		Assert.Equal("android-token", menu.phTokenLabel.text);
		Assert.Equal("android-secret", menu.phSecretLabel.text);

		using (AdminServer admin = Admin(new Game(Title(), "android", "game-token", "game-secret")))
		{
			LogIn("dev@studio.example", "open sesame");
			Assert.True(Host.RunUntil(() => uiCamera.enabled && Shown(menu.playHavenRoot), 10f));
		}
		Assert.True(Hidden(menu.developerRoot));
		Assert.Equal("game-token", phm.tokenAndroid);
		Assert.Equal("game-secret", phm.secretAndroid);
		Assert.Equal("game-token", PlayerPrefs.GetString("ph-token"));
		Assert.Equal("dev@studio.example", PlayerPrefs.GetString("ph-developer-username"));
		Assert.False(PlayerPrefs.HasKey("ph-developer-password"));

		Type(menu.phTokenTextfield, "edited-token");
		Assert.Equal("edited-token", phm.tokenAndroid);
		Assert.Equal("game-secret", phm.secretAndroid);
		Assert.Equal("edited-token", PlayerPrefs.GetString("ph-token"));

		Press(On<ButtonPlayHaven>(menu.playHavenRoot));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "playhaven", 15f));
		Assert.True(packs[1].IsLoaded);
		Assert.Empty(errors);
	}

	// an empty field goes back to help with no request; a wrong password is refused and goes back with the keys unchanged
	[Fact]
	public void DeveloperLoginWithAnEmptyFieldOrAWrongPasswordGoesBack()
	{
		Assert.True(Boot());
		Launch();
		using (AdminServer admin = Admin(new Game(Title(), "android", "game-token", "game-secret")))
		{
			Go(On<ButtonHelp>(menu.mainRoot));
			Go(On<ButtonDebug>(menu.helpRoot));
			Go(On<ButtonDeveloperLogin>(menu.developerRoot));
			Assert.True(Shown(menu.helpRoot) && Hidden(menu.developerRoot));

			LogIn("dev@studio.example", "wrong");
			Assert.True(Host.RunUntil(() => uiCamera.enabled && Shown(menu.helpRoot), 10f));
		}
		Assert.True(Hidden(menu.developerRoot));
		Assert.Equal("LOG IN", On<ButtonDeveloperLogin>(menu.developerRoot).label.text);
		Assert.Equal("", PlayHavenManager.instance.tokenAndroid);
		Assert.False(PlayerPrefs.HasKey("ph-token"));
		Assert.False(PlayerPrefs.HasKey("ph-developer-username"));
		Assert.Empty(errors);
	}

	// the admin service with one developer account and the given games, PlayHavenAPI pointed at it
	AdminServer Admin(params Game[] games)
	{
		var admin = new AdminServer(new Dictionary<string, string> { { "dev@studio.example", "open sesame" } }, games);
		((PlayHavenAPI)Object.FindObjectOfType(typeof(PlayHavenAPI))).adminAPIEndpoint = admin.Endpoint;
		return admin;
	}

	// the game's title, as the menu's rate prompt names it ("Rate <title>!")
	static string Title()
	{
		string call = EtceteraAndroid.log.calls.Last(c => c.StartsWith("askForReview("));
		int start = call.IndexOf("Rate ") + 5;
		return call.Substring(start, call.IndexOf('!', start) - start);
	}

	// from the main menu to the developer panel, the account typed in, then LOG IN
	void LogIn(string user, string password)
	{
		if (!Shown(menu.helpRoot)) Go(On<ButtonHelp>(menu.mainRoot));
		Go(On<ButtonDebug>(menu.helpRoot));
		Type(userField, user);
		Type(passwordField, password);
		Press(On<ButtonDeveloperLogin>(menu.developerRoot));
	}

	// the menu scene woken as its load wakes it, run until the title reveal has opened the main menu
	void Launch()
	{
		uiCamera = Camera.main.gameObject.AddComponent<UICamera>();
		uiCamera.enabled = false;
		Make("QualityManager", typeof(QualityManager));
		Make("PlayHavenAPI", typeof(PlayHavenAPI));
		string bundles = Path.Combine(dataPath, "bundles");
		Directory.CreateDirectory(Path.Combine(bundles, "Android", "1"));
		packs = new[] { new AssetBundleManager.Asset { name = "levelpack1", version = 1 }, new AssetBundleManager.Asset { name = "playhaven", version = 1 } };
		foreach (var pack in packs) File.WriteAllBytes(Path.Combine(bundles, "Android", "1", pack.name + ".unity3d"), new byte[] { 1, 2, 3 });
		var abm = Asleep("AssetBundleManager").AddComponent<AssetBundleManager>();
		abm.baseEndpointURL = "file://" + bundles;
		abm.assets = packs;
		abm.gameObject.SetActive(true);

		menu = Asleep("MenuController").AddComponent<MenuController>();
		menu.uiCamera = uiCamera;
		menu.nextLevel = "infiltration";
		menu.androidAppPackageName = "com.studio.example";
		GameObject title = Asleep("Title");
		menu.titleShowBehaviour = Fade(title, title.AddComponent<UIPanelAlpha>(), 1f);
		title.SetActive(true);
		Behaviour[] none;
		menu.mainRoot = Panel("Main", out menu.mainMenuShowBehaviours, out menu.mainMenuHideBehaviours);
		menu.newGameRoot = Panel("NewGame", out menu.newGameShowBehaviours, out menu.newGameHideBehaviours);
		menu.multiplayerRoot = Panel("Multiplayer", out menu.multiplayerMenuShowBehaviours, out menu.multiplayerMenuHideBehaviours);
		menu.armoryRoot = Panel("Armory", out menu.armoryMenuShowBehaviours, out menu.armoryMenuHideBehaviours);
		menu.optionsRoot = Panel("Options", out menu.optionsMenuShowBehaviours, out menu.optionsMenuHideBehaviours);
		menu.helpRoot = Panel("Help", out menu.helpMenuShowBehaviours, out menu.helpMenuHideBehaviours);
		menu.developerRoot = Panel("Developer", out menu.developerShowBehaviours, out menu.developerHideBehaviours);
		menu.playHavenRoot = Panel("PlayHaven", out menu.playhavenShowBehaviours, out menu.playhavenHideBehaviours);
		menu.playHavenBackRoot = Asleep("PlayHavenBack");
		menu.loadingRoot = Panel("Loading", out menu.loadingShowBehaviours, out none);

		Button<ButtonPlay>(menu.mainRoot).menuController = menu;
		Button<ButtonArmory>(menu.mainRoot).menuController = menu;
		Button<ButtonOptions>(menu.mainRoot).menuController = menu;
		Button<ButtonHelp>(menu.mainRoot).menuController = menu;
		Button<ButtonMultiplayer>(menu.mainRoot).menuController = menu;
		Button<ButtonFacebook>(menu.mainRoot);
		Button<ButtonMoreGames>(menu.mainRoot);
		menu.leaderboardButton = Button<ButtonShowLeaderboards>(menu.mainRoot).gameObject;
		menu.newGameGenerationLabel = Label(menu.newGameRoot, "GENERATION {0}");
		Button<ButtonNewGame>(menu.newGameRoot).menuController = menu;
		menu.loadingLabel = Label(menu.loadingRoot, "");
		menu.loadingProgressLabel = Label(menu.loadingRoot, "");

		ButtonBack back = Button<ButtonBack>(menu.armoryRoot);
		back.menuController = menu;
		menu.armoryStoreManager = Store(menu.armoryRoot, back.gameObject.AddComponent<UIButton>());
		Button<ButtonBack>(menu.multiplayerRoot).menuController = menu;
		menu.lobby = Rooms(menu.multiplayerRoot);

		Button<ButtonBack>(menu.optionsRoot).menuController = menu;
		Button<ButtonDifficulty>(menu.optionsRoot).difficultyValueLabel = Label(menu.optionsRoot, "");
		Button<ButtonGraphicsQuality>(menu.optionsRoot).valueLabel = Label(menu.optionsRoot, "");
		Button<CheckboxShowThumbpads>(menu.optionsRoot);
		JoystickSizer joystick = Joystick();
		Button<SliderThumbpadPosition>(menu.optionsRoot).joystickSizer = joystick;
		menu.joystickReferenceTexture = joystick.guiTexture;

		Button<ButtonBack>(menu.helpRoot).menuController = menu;
		Button<ButtonDebug>(menu.helpRoot).menuController = menu;
		Button<ButtonSupport>(menu.helpRoot);

		Button<ButtonBack>(menu.developerRoot).menuController = menu;
		userField = Field(menu.developerRoot);
		passwordField = Field(menu.developerRoot);
		var login = Button<ButtonDeveloperLogin>(menu.developerRoot);
		login.gameObject.AddComponent<UIButton>();
		login.label = Label(menu.developerRoot, "LOG IN");
		login.menuController = menu;
		login.phDeveloperUsernameTextfield = userField;
		login.phDeveloperPasswordTextfield = passwordField;

		Button<ButtonPlayHaven>(menu.playHavenRoot).menuController = menu;
		menu.phTokenTextfield = Field(menu.playHavenRoot);
		menu.phSecretTextfield = Field(menu.playHavenRoot);
		menu.phTokenLabel = menu.phTokenTextfield.labelWithText;
		menu.phSecretLabel = menu.phSecretTextfield.labelWithText;
		Button<ButtonBack>(menu.playHavenBackRoot).menuController = menu;

		foreach (GameObject root in new[] { menu.multiplayerRoot, menu.armoryRoot, menu.developerRoot, menu.playHavenRoot, menu.playHavenBackRoot, menu.gameObject })
		{
			root.SetActive(true);
		}
		Assert.True(Host.RunUntil(() => uiCamera.enabled, 10f));
	}

	// a touch on the button as UICamera sends it, which finds only an active collider that is on while the UI camera is on;
	// a checkbox takes the click, not the press
	void Press(Component button)
	{
		Assert.True(uiCamera.enabled && button.gameObject.activeInHierarchy && button.collider.enabled, button.name + " takes no touch");
		Press(button, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	// a press that changes panels: the UI camera is off until the new panel has faded in
	void Go(Component button)
	{
		Press(button);
		Assert.False(uiCamera.enabled);
		Assert.True(Host.RunUntil(() => uiCamera.enabled, 5f));
	}

	// opens the panel from the main menu and backs out of it
	void Visit(Component button, GameObject panel)
	{
		Go(button);
		Assert.True(Shown(panel) && Hidden(menu.mainRoot), panel.name + " not opened");
		Go(On<ButtonBack>(panel));
		Assert.True(Shown(menu.mainRoot) && Hidden(panel), panel.name + " not closed");
	}

	// the player touches the text field and types into the touch keyboard it opens
	void Type(Textfield field, string text)
	{
		Press(field);
		Host.Type(text);
		Host.Frame();
	}

	static T On<T>(GameObject panel) where T : Component
	{
		return panel.GetComponentInChildren<T>();
	}

	// faded in and every collider on it takes touches
	static bool Shown(GameObject panel)
	{
		return panel.GetComponent<UIPanelAlpha>().alpha == 1f && panel.GetComponentsInChildren<Collider>().All(c => c.enabled);
	}

	static bool Hidden(GameObject panel)
	{
		return panel.GetComponent<UIPanelAlpha>().alpha == 0f && panel.GetComponentsInChildren<Collider>().All(c => !c.enabled);
	}

	// a panel root, hidden, faded in and out by a show and a hide tween on its panel alpha
	static GameObject Panel(string name, out Behaviour[] show, out Behaviour[] hide)
	{
		GameObject root = Asleep(name);
		var alpha = root.AddComponent<UIPanelAlpha>();
		alpha.alpha = 0f;
		show = new Behaviour[] { Fade(root, alpha, 1f) };
		hide = new Behaviour[] { Fade(root, alpha, 0f) };
		return root;
	}

	static TweenPanelAlpha Fade(GameObject root, UIPanelAlpha alpha, float to)
	{
		var tween = root.AddComponent<TweenPanelAlpha>();
		tween.uiPanelAlpha = alpha;
		tween.from = 1f - to;
		tween.to = to;
		tween.duration = 0.25f;
		tween.enabled = false;
		return tween;
	}

	// a button of the panel: the collider UICamera finds, off until the menu turns its panel on, and the button's script
	static T Button<T>(GameObject panel) where T : Component
	{
		GameObject go = Child(panel, typeof(T).Name, typeof(BoxCollider));
		go.collider.enabled = false;
		return go.AddComponent<T>();
	}

	static UILabel Label(GameObject parent, string text)
	{
		var label = Child(parent, "Label", typeof(UILabel)).GetComponent<UILabel>();
		label.text = text;
		return label;
	}

	static Textfield Field(GameObject panel)
	{
		var field = Button<Textfield>(panel);
		field.labelWithText = field.gameObject.AddComponent<UILabel>();
		return field;
	}

	// a thumbpad as a scene holds it: a GUITexture that JoystickSizer places
	static JoystickSizer Joystick()
	{
		GameObject go = Asleep("Joystick");
		go.AddComponent<GUITexture>().pixelInset = new Rect(10f, 10f, 64f, 64f);
		var sizer = go.AddComponent<JoystickSizer>();
		go.SetActive(true);
		return sizer;
	}

	// the armory's store list: the reference row it copies for each product (labels, an icon from an atlas that holds each
	// product's sprite, a buy button)
	static ArmoryStoreManager Store(GameObject panel, UIButton back)
	{
		GameObject list = Child(panel, "List", typeof(UIDraggablePanel));
		var store = Child(panel, "Store", typeof(ArmoryStoreManager), typeof(UIAtlas)).GetComponent<ArmoryStoreManager>();
		var atlas = store.GetComponent<UIAtlas>();
		VirtualGoodsManager vgm = VirtualGoodsManager.instance;
		foreach (var product in vgm.nonConsumableProducts) atlas.spriteList.Add(new UIAtlas.Sprite { name = "item-" + product.goodId });
		foreach (var product in vgm.consumableProducts) atlas.spriteList.Add(new UIAtlas.Sprite { name = product.isMulti ? "survivalkit" : "item-" + product.goodId });
		GameObject row = Child(list, "Row");
		var item = row.AddComponent<ArmoryStoreItem>();
		item.titleLabel = Label(row, "");
		item.descriptionLabel = Label(row, "");
		item.buttonLabel = Label(row, "");
		item.iconSprite = Child(row, "Icon", typeof(UISprite)).GetComponent<UISprite>();
		item.iconSprite.atlas = atlas;
		GameObject buy = Child(row, "Buy", typeof(BoxCollider), typeof(UIButton), typeof(ArmoryStoreButton));
		buy.GetComponent<ArmoryStoreButton>().manager = store;
		item.button = buy.GetComponent<UIButton>();
		item.colliders = new[] { buy.collider };
		store.draggablePanel = list.GetComponent<UIDraggablePanel>();
		store.referenceItem = row;
		store.backButton = back;
		store.statusLabel = Label(panel, "");
		return store;
	}

	// the lobby's room list with its reference row (the lobby itself is J37's)
	Lobby Rooms(GameObject panel)
	{
		GameObject list = Child(panel, "Rooms", typeof(UIDraggablePanel));
		var lobby = Child(panel, "Lobby", typeof(Lobby)).GetComponent<Lobby>();
		GameObject row = Child(list, "Room");
		var item = row.AddComponent<LobbyRoomItem>();
		item.titleLabel = Label(row, "");
		item.playerInfoLabel = Label(row, "");
		item.descriptionLabel = Label(row, "");
		item.buttonLabel = Label(row, "");
		GameObject join = Child(row, "Join", typeof(BoxCollider), typeof(UIButton), typeof(LobbyRoomButton));
		item.button = join.GetComponent<UIButton>();
		item.colliders = new[] { join.collider };
		lobby.menuController = menu;
		lobby.draggablePanel = list.GetComponent<UIDraggablePanel>();
		lobby.referenceItem = row;
		return lobby;
	}
}
