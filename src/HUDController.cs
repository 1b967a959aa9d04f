/*
 * Drives the in-game HUD (health and armor bars, kit buttons, weapon and ammo display) and a set
 * of modal overlays. Each overlay is a HUDElements bundle with its own camera, input camera,
 * buttons and fade behaviours. Player, stats, armory, pickup and virtual-goods events keep the HUD
 * labels, sliders and buttons current. Each overlay runs one cycle: its Show method hides the
 * player HUD and joysticks and enables the overlay camera and showBehaviours, then its FadedIn,
 * button or Dismissed, and FadedOut methods enable input, enable hideBehaviours, and finally
 * restore the player HUD or load a scene. The quit, nextMission and loadMissionFromAssetBundle
 * fields carry those choices into LoadNextMission, whose Loading state and captured download
 * Update reads for the loading labels.
 */
using UnityEngine;
using System.Collections;

public class HUDController : MonoBehaviour {
	
	public delegate void HUDControllerHandler();
	
	[System.Serializable]
	public class HUDElements {
		public Camera camera;
		public UICamera uiCamera;
		public Behaviour[] hideBehaviours;
		public Behaviour[] showBehaviours;
		public UIButton[] buttons;
		
		/// <summary>
		/// With no camera assigned this does nothing.
		/// </summary>
		public void Show(bool show) {
			if (camera != null) {
				camera.enabled = show;
			}
		}
		
		/// <summary>
		/// IsPaused reads this for the pause overlay. With no camera it reports false.
		/// </summary>
		public bool IsVisible {
			get {
				if (camera != null) {
					return camera.enabled;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Virtual so the player HUD can re-check its kit buttons after the blanket collider change
		/// below.
		/// </summary>
		public virtual void EnableInput(bool enable) {
			if (uiCamera != null) {
				uiCamera.enabled = enable;
			}
			
			foreach (UIButton button in buttons) {
				if (button != null) {
					button.collider.enabled = enable;
				}
			}
		}
	}
	
	[System.Serializable]
	public class PlayerHUDElements : HUDElements {
		public delegate void EnableInputDelegate();
		public EnableInputDelegate EnableInputHandler;
		
		override public void EnableInput(bool enable) {
			base.EnableInput(enable);
			// Runs only when enabling; disabling leaves the button states as they are.
			if (enable && EnableInputHandler != null) {
				EnableInputHandler();
			}
		}
	}
	
	[System.Serializable]
	public class MissionBriefHUDElements : HUDElements {
		public UILabel titleLabel;
		public UIDraggablePanel informationPanel;
		public UILabel informationBody;
		public ButtonDismiss dismissButton;
		public string dismissButtonMessage;
	}
	
	[System.Serializable]
	public class MissionFailedHUDElements : HUDElements {
		public UILabel titleLabel;
		public UIDraggablePanel informationPanel;
		public UILabel informationBody;
		public ButtonDismiss dismissButton;
		public string dismissButtonMessage;
	}
	
	[System.Serializable]
	public class MissionCompleteHUDElements : HUDElements {
		public UILabel titleLabel;
		public UIDraggablePanel informationPanel;
		public UILabel[] statLabels;
		public ButtonDismiss continueButton;
		public string contineButtonMessage;
		public ButtonDismiss menuButton;
		public string menuButtonMessage;
	}
	
	[System.Serializable]
	public class MissionPausedHUDElements : HUDElements {
		public UILabel titleLabel;
		public UIDraggablePanel informationPanel;
		public UILabel[] statLabels;
		public ButtonDismiss resumeButton;
		public string resumeButtonMessage;
		public ButtonDismiss menuButton;
		public string menuButtonMessage;
	}
	
	[System.Serializable]
	public class KeypadHUDElements : HUDElements {
		/// <summary>
		/// ShowKeypad clears this controller, and the keypad flow enables and disables it around
		/// each entry.
		/// </summary>
		public KeypadController keypadController;
	}
	
	[System.Serializable]
	public class LoadingHUDElements : HUDElements {
		/// <summary>
		/// Update rewrites both labels every frame while the state is Loading.
		/// </summary>
		public UILabel loadingLabel;
		public UILabel progressLabel;
	}
	
	[System.Serializable]
	public class SplatHUDElements : HUDElements {
		public UILabel splatLabel;
	}
	
	#region Variable Declarations

	/// <summary>
	/// Update acts only on Loading. Normal is the field's default and does nothing.
	/// </summary>
	public enum State {
		Normal,
		Loading,
	}

	private State state;
	
	/// <summary>
	/// Raised by Pause. OnResumed is raised by both the resume button and the pause fade-out.
	/// </summary>
	public event HUDControllerHandler OnPaused;
	public event HUDControllerHandler OnResumed;
	
	private static HUDController instance;

	public static HUDController Instance {
		get {
			// WTF Unity: instance is not cleared on scene changes, so we can't safely reference it that way
			if (!instance) {
				// Unity's null check on instance is also false for a destroyed object. After a
				// scene change the stale reference fails it, and FindObjectOfType runs again.
				instance = FindObjectOfType(typeof(HUDController)) as HUDController;
			}
		
			return instance;
		}
	}

	/// <summary>
	/// Overlay bundles set in the inspector. Each one is driven only through Show, EnableInput and
	/// its behaviour arrays.
	/// </summary>
	public PlayerHUDElements playerHUD;
	public MissionBriefHUDElements missionBriefHUD;
	public MissionFailedHUDElements missionFailedHUD;
	public MissionCompleteHUDElements missionCompleteHUD;
	public MissionPausedHUDElements missionPauseHUD;
	public KeypadHUDElements keypadHUD;
	public LoadingHUDElements loadingHUD;
	public SplatHUDElements splatHUD;

	public UILabel healthValueLabel;
	public UISlider healthValueSlider;
	
	public UISlicedSprite healthValueSliderSprite;
	/// <summary>
	/// Ordered from the highest health band to the lowest. CommitHealthBarColor splits the slider
	/// range into equal bands, one per color.
	/// </summary>
	public Color[] healthBarColors;
	
	public UILabel armorValueLabel;
	public UISlider armorValueSlider;

	public UIButton healthKitButton;
	public UILabel healthKitQuantityLabel;
	public UIButton armorKitButton;
	public UILabel armorKitQuantityLabel;
	public UIButton stimKitButton;
	public UILabel stimKitQuantityLabel;
	
	/// <summary>
	/// These ids look up the goods in Start and also identify which kit a virtual-good event
	/// concerns.
	/// </summary>
	public string healthKitProductId;
	public string armorKitProductId;
	public string stimKitProductId;
	
	/// <summary>
	/// Both arrays are indexed by armory.CurrentWeaponIndex, so each needs an entry for every
	/// weapon in the armory.
	/// </summary>
	public UIButton[] armoryButtons;
	public UILabel[] armoryAmmoLabels;
	
	private int selectedWeapon;
	private Stats playerStats;
	private Player player;
	private Armory armory;
	
	private VirtualGoodsManager vgm;
	private VirtualGoodsFramework.VirtualGood healthKits;
	private VirtualGoodsFramework.VirtualGood armorKits;
	private VirtualGoodsFramework.VirtualGood stimKits;
	
	//a boolean to lock the player Vitals in the event the player dies so this controller doesnt alter the text
	private bool lockPlayerVitals = false;
	
	/// <summary>
	/// Set by ShowMissionCompleted and read by LoadNextMission after the complete overlay fades
	/// out.
	/// </summary>
	private string nextMission;
	private bool loadMissionFromAssetBundle = false;
	/// <summary>
	/// True when the menu button was chosen on the complete or pause overlay. It sends
	/// LoadNextMission to the "menu" scene.
	/// </summary>
	private bool quit = false;

	/// <summary>
	/// Kept from ShowKeypad so the entered sequence can be checked and the result sent to this
	/// object.
	/// </summary>
	private GameObject keypadObjectOfInterest;
	private string keypadRequiredSequence = string.Empty;

	/// <summary>
	/// The asset-bundle download captured from AssetBundleManager. Update reads its progress, and
	/// LoadNextMission sets it back to null once the bundle is loaded.
	/// </summary>
	private WWW www;
	
	/// <summary>
	/// Looked up on first use by ShowJoysticks and then cached.
	/// </summary>
	private Joystick[] joysticks;

	#endregion
	
	#region Mono Methods
	
	/// <summary>
	/// Wired in Awake so the handler exists before Start or any overlay calls
	/// playerHUD.EnableInput(true).
	/// </summary>
	private void Awake() {
		playerHUD.EnableInputHandler = EvaluateVitalityButtons;
	}
	
	// Use this for initialization
	private void Start() {
		// Player.Instance and a child Armory must exist when Start runs.
		player = Player.Instance;
		
		playerStats = player.Stats;
		playerStats.OnHealthChanged += HandlePlayerStatsOnHealthChanged;
		playerStats.OnArmorChanged += HandlePlayerStatsOnArmorChanged;
		playerStats.OnDied += HandlePlayerStatsOnDied;
		player.OnLevelChanged += HandlePlayerOnLevelChanged;

		// The label truncates rather than rounds: 37.6 health of 100 shows "37/100", while the
		// slider gets 0.376.
		healthValueLabel.text = string.Format("{0}/{1}", (int)playerStats.health, (int)playerStats.maxHealth);
		healthValueSlider.sliderValue = playerStats.health / playerStats.maxHealth;
		
		CommitHealthBarColor();

		armorValueLabel.text = string.Format("{0}/{1}", (int)playerStats.armor, (int)playerStats.maxArmor);
		armorValueSlider.sliderValue = playerStats.armor / playerStats.maxArmor;

		// Each weapon's ammo event is subscribed here and released in OnDestroy, so only weapons
		// present at Start update the ammo label.
		armory = player.GetComponentInChildren<Armory>();
		
		foreach (Armory.Weapon weapon in armory.weapons) {
			weapon.OnAutoFireWeaponAmmoChange += HandleWeaponOnAutoFireWeaponAmmoChange;
		}

		UpdateWeaponButtonSelection(armory);
		
		vgm = VirtualGoodsManager.instance;
		
		// Without a goods manager, the quantity labels keep their inspector text and
		// EvaluateVitalityButtons below disables all three kit buttons.
		if (vgm != null) {
			healthKits = vgm.FindGoodByName(healthKitProductId);
			healthKitQuantityLabel.text = InventoryQuantityValue(healthKits.quantity);
			
			armorKits = vgm.FindGoodByName(armorKitProductId);
			armorKitQuantityLabel.text = InventoryQuantityValue(armorKits.quantity);
	
			stimKits = vgm.FindGoodByName(stimKitProductId);
			stimKitQuantityLabel.text = InventoryQuantityValue(stimKits.quantity);
		}
		
		// Button states come from the player's kit quantities, while the labels above come from
		// the goods manager.
		EvaluateVitalityButtons();
		
		// This static event is held from Start to OnDestroy. The goods, armory and room events
		// follow OnEnable and OnDisable instead.
		InventoryItem.OnInventoryItemPickedUp += HandleInventoryItemOnInventoryItemPickedUp;
	}
	
	/// <summary>
	/// Scans from the top band down and picks the color of the first band whose lower edge the
	/// slider value reaches. With three colors each band is 1/3 wide: 0.5 fails 2/3 at i=0, passes
	/// 1/3 at i=1 and gets color 1; 0.1 reaches i=2, whose edge is 0, and gets color 2. An empty
	/// array leaves the sprite color unchanged.
	/// </summary>
	private void CommitHealthBarColor() {
		float sliderValue = healthValueSlider.sliderValue;
		
		int nColors = healthBarColors.Length;
		float s = 1f / nColors;
		
		for (int i=0; i<nColors; i++) {
			if (sliderValue >= (nColors-(i+1)) * s) {
				healthValueSliderSprite.color = healthBarColors[i];
				break;
			}
		}
	}
	
	/// <summary>
	/// Called from Start and whenever the player HUD's input is enabled. A kit button is enabled
	/// only when the goods manager exists and the player holds at least one of that kit.
	/// </summary>
	private void EvaluateVitalityButtons() {
		if (vgm != null) {
			healthKitButton.isEnabled = (player.HealthKitQuantity > 0);
			armorKitButton.isEnabled = (player.ArmorKitQuantity > 0);
			stimKitButton.isEnabled = (player.StimKitQuantity > 0);
		} else {
			healthKitButton.isEnabled = false;
			armorKitButton.isEnabled = false;
			stimKitButton.isEnabled = false;
		}
	}
	
	/// <summary>
	/// These subscriptions are mirrored in OnDisable, so a disabled HUD ignores goods,
	/// weapon-selection and room events.
	/// </summary>
	private void OnEnable() {
		VirtualGoodsFramework.VirtualGood.OnFreeVirtualGoodGiven += HandleVirtualGoodOnFreeVirtualGoodGiven;
		VirtualGoodsFramework.VirtualGood.OnVirtualGoodBought += HandleVirtualGoodOnVirtualGoodBought;
		VirtualGoodsFramework.VirtualGood.OnVirtualGoodEarned += HandleVirtualGoodOnVirtualGoodEarned;
		
		Armory.OnWeaponSelected += HandleArmoryOnWeaponSelected;
		
		Room.OnRoomCleared += HandleRoomOnRoomCleared;
	}
	
	private void OnDisable() {
		VirtualGoodsFramework.VirtualGood.OnFreeVirtualGoodGiven -= HandleVirtualGoodOnFreeVirtualGoodGiven;
		VirtualGoodsFramework.VirtualGood.OnVirtualGoodBought -= HandleVirtualGoodOnVirtualGoodBought;
		VirtualGoodsFramework.VirtualGood.OnVirtualGoodEarned -= HandleVirtualGoodOnVirtualGoodEarned;

		Armory.OnWeaponSelected -= HandleArmoryOnWeaponSelected;
		
		Room.OnRoomCleared -= HandleRoomOnRoomCleared;
	}
	
	/// <summary>
	/// armory is null if Start never ran, in which case there is nothing to unsubscribe.
	/// </summary>
	private void OnDestroy() {
		InventoryItem.OnInventoryItemPickedUp -= HandleInventoryItemOnInventoryItemPickedUp;
		
		if (armory != null) {
			foreach (Armory.Weapon weapon in armory.weapons) {
				weapon.OnAutoFireWeaponAmmoChange -= HandleWeaponOnAutoFireWeaponAmmoChange;
			}
		}
	}
	
	/// <summary>
	/// The thumbpad textures show only when show is true and the "show-thumbpads" preference is 1
	/// (its default). Each Joystick component follows show alone, so the pads stay active with
	/// their textures hidden when the preference is off.
	/// </summary>
	private void ShowJoysticks(bool show) {
		if (joysticks == null) {
			joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
		}
		
		if (joysticks != null) {
			bool visible = (PlayerPrefs.GetInt("show-thumbpads", 1) == 1);
			foreach (Joystick joystick in joysticks) {
				joystick.GetComponent<GUITexture>().enabled = show && visible;
				joystick.enabled = show;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Pads to at least three digits: 7 gives "007" and 1234 stays "1234".
	/// </summary>
	private string InventoryQuantityValue(int quantity) {
		return string.Format("{0:d3}", quantity);
	}
	
	/// <summary>
	/// Matches the good's id against the three kit product ids, and other goods change nothing. The
	/// label and button both use virtualGood.quantity, not the quantity argument.
	/// </summary>
	private void UpdateKitButtons(VirtualGoodsFramework.VirtualGood virtualGood, int quantity) {
		UILabel quantityLabel = null;
		UIButton button = null;
		
		if (virtualGood.id == healthKitProductId) {
			quantityLabel = healthKitQuantityLabel;
			button = healthKitButton;
		} else if (virtualGood.id == armorKitProductId) {
			quantityLabel = armorKitQuantityLabel;
			button = armorKitButton;
		} else if (virtualGood.id == stimKitProductId) {
			quantityLabel = stimKitQuantityLabel;
			button = stimKitButton;
		}
		
		if (quantityLabel != null) {
			quantityLabel.text = InventoryQuantityValue(virtualGood.quantity);
		}
		
		if (button != null) {
			button.isEnabled = virtualGood.quantity > 0;
		}
	}
#region VirtualGoodManager Event Handlers
	/// <summary>
	/// Matches by substring in the order health, armor, stim, so an id containing two of these
	/// takes the first. The quantity is shown as the new total: an id containing "armor" with 3
	/// shows "003" and enables the armor button.
	/// </summary>
	private void HandleInventoryItemOnInventoryItemPickedUp(string itemId, int quantity) {
		UILabel quantityLabel = null;
		UIButton button = null;
			
		if (itemId.Contains("health")) {
			quantityLabel = healthKitQuantityLabel;
			button = healthKitButton;
		} else if (itemId.Contains("armor")) {
			quantityLabel = armorKitQuantityLabel;
			button = armorKitButton;
		} else if (itemId.Contains("stim")) {
			quantityLabel = stimKitQuantityLabel;
			button = stimKitButton;
		}
		
		if (quantityLabel != null) {
			quantityLabel.text = InventoryQuantityValue(quantity);
		}
		
		if (button != null) {
			button.isEnabled = quantity > 0;
		}
	}

	/// <summary>
	/// The earned, bought and free-gift events all refresh the kit buttons the same way.
	/// </summary>
	private void HandleVirtualGoodOnVirtualGoodEarned(VirtualGoodsFramework.VirtualGood virtualGood, int quantity) {
		UpdateKitButtons(virtualGood, quantity);
	}
	
	private void HandleVirtualGoodOnVirtualGoodBought(VirtualGoodsFramework.VirtualGood virtualGood, int quantity) {
		UpdateKitButtons(virtualGood, quantity);
	}
	
	private void HandleVirtualGoodOnFreeVirtualGoodGiven(VirtualGoodsFramework.VirtualGood virtualGood, int quantity) {
		UpdateKitButtons(virtualGood, quantity);
	}
#endregion
	
#region Player Event Handlers
	//stop modifying vitals after player has died
	private void HandlePlayerStatsOnDied(Stats stats) {
		lockPlayerVitals = true;
	}

	/// <summary>
	/// Once vitals are locked after death, armor changes no longer reach the label or slider.
	/// </summary>
	private void HandlePlayerStatsOnArmorChanged(Stats stats, float newValue) {
		if(!lockPlayerVitals) {
			armorValueLabel.text = string.Format("{0}/{1}", (int)newValue, (int)stats.maxArmor);
			
			armorValueSlider.sliderValue = newValue / playerStats.maxArmor;
		}
	}
	
	private void HandlePlayerStatsOnHealthChanged(Stats stats, float newValue) {
		if(!lockPlayerVitals) {
			// CommitHealthBarColor must run after the slider is set, because it reads the slider
			// value back.
			healthValueLabel.text = string.Format("{0}/{1}", (int)newValue, (int)stats.maxHealth);
			healthValueSlider.sliderValue = newValue / playerStats.maxHealth;
			
			CommitHealthBarColor();
		}
	}
	
	/// <summary>
	/// Re-reads current and maximum health and armor from the stats. Unlike the change handlers, it
	/// ignores lockPlayerVitals.
	/// </summary>
	private void HandlePlayerOnLevelChanged(Player player, int newValue) {
		healthValueLabel.text = string.Format("{0}/{1}", (int)playerStats.health, (int)playerStats.maxHealth);
		healthValueSlider.sliderValue = playerStats.health / playerStats.maxHealth;

		armorValueLabel.text = string.Format("{0}/{1}", (int)playerStats.armor, (int)playerStats.maxArmor);
		armorValueSlider.sliderValue = playerStats.armor / playerStats.maxArmor;
		
		CommitHealthBarColor();
	}
#endregion
	
#region Weapon Logic
	/// <summary>
	/// Deactivates every weapon button and shows only the current weapon's button. Its ammo label
	/// gets the current count and is hidden for infinite-ammo weapons.
	/// </summary>
	private void UpdateWeaponButtonSelection(Armory armory) {
		foreach (UIButton button in armoryButtons) {
			button.gameObject.SetActive(false);
		}
		
		armoryButtons[armory.CurrentWeaponIndex].gameObject.SetActive(true);
		
		armoryAmmoLabels[armory.CurrentWeaponIndex].text = armory.CurrentWeapon.CurrentAmmoAmount.ToString();
		armoryAmmoLabels[armory.CurrentWeaponIndex].gameObject.SetActive(!armory.CurrentWeapon.infiniteAmmo);
	}
	
	/// <summary>
	/// Refreshes the buttons directly after selecting. The OnWeaponSelected handler calls the same
	/// refresh.
	/// </summary>
	public void CycleWeaponForward() {
		if (armory != null) {
			armory.SelectNextWeapon();
			UpdateWeaponButtonSelection(armory);
		}
	}
	
	private void HandleArmoryOnWeaponSelected(Armory armory, Armory.Weapon weapon) {
		UpdateWeaponButtonSelection(armory);
	}
	
	/// <summary>
	/// Ammo events from weapons that are not current are ignored, so the visible label always
	/// belongs to the selected weapon.
	/// </summary>
	private void HandleWeaponOnAutoFireWeaponAmmoChange(Armory.Weapon weapon) {
		if (armory.CurrentWeapon == weapon) {
			armoryAmmoLabels[armory.CurrentWeaponIndex].text = weapon.CurrentAmmoAmount.ToString();
		}
	}
#endregion
	
#region Mission Brief Logic
	/// <summary>
	/// Unlike the other overlays, the brief enables its input at once rather than on a fade-in
	/// step.
	/// </summary>
	public void ShowMissionBrief() {
		missionBriefHUD.dismissButton.dismissMessage = missionBriefHUD.dismissButtonMessage;
		
		playerHUD.Show(false);
		playerHUD.EnableInput(false);
		
		ShowJoysticks(false);
		
		missionBriefHUD.Show(true);
		foreach (Behaviour b in missionBriefHUD.showBehaviours) {
			b.enabled = true;
		}
		missionBriefHUD.EnableInput(true);
	}
	
	/// <summary>
	/// Input goes off before the fade-out behaviours start. OnMissionBriefFadedOut then restores
	/// the player HUD.
	/// </summary>
	private void OnMissionBriefDismissed() {
		missionBriefHUD.EnableInput(false);
		
		foreach (Behaviour b in missionBriefHUD.hideBehaviours) {
			b.enabled = true;
		}
	}
	
	/// <summary>
	/// Enabling playerHUD input also re-evaluates the kit buttons through EnableInputHandler.
	/// </summary>
	private void OnMissionBriefFadedOut() {
		playerHUD.Show(true);
		playerHUD.EnableInput(true);
		
		ShowJoysticks(true);
		
		missionBriefHUD.Show(false);
	}
#endregion
	
#region Mission Failed Logic
	/// <summary>
	/// Any running splat is cut first so it does not stay over the overlay. Input waits for
	/// OnMissionFailedFadedIn.
	/// </summary>
	public void ShowMissionFail() {
		SplatInstaHide();
		
		missionFailedHUD.dismissButton.dismissMessage = missionFailedHUD.dismissButtonMessage;
		
		playerHUD.Show(false);
		playerHUD.EnableInput(false);
		
		ShowJoysticks(false);
		
		missionFailedHUD.Show(true);
		foreach (Behaviour b in missionFailedHUD.showBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionFailedFadedIn() {
		missionFailedHUD.EnableInput(true);
	}
	
	private void OnMissionFailedDismissed() {
		missionFailedHUD.EnableInput(false);
		
		foreach (Behaviour b in missionFailedHUD.hideBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionFailedFadedOut() {
		missionFailedHUD.Show(false);
		
		// Failure always returns to the "menu" scene.
		Application.LoadLevel("menu");
	}
#endregion
	
#region Mission Complete Logic
	/// <summary>
	/// The total score is points plus the vitality and difficulty bonuses. The mission's stored
	/// high score is read before any update, so label 4 shows the previous best: a stored 5000 and
	/// a score of 6200 writes 6200 to the mission glory but displays 5000. The totalscore,
	/// totalheads and totalkills glories are updated whether or not the mission glory exists.
	/// </summary>
	public void ShowMissionCompleted(string currentMission, string nextMission, bool loadMissionFromAssetBundle) {
		SplatInstaHide();
		
		this.nextMission = nextMission;
		this.loadMissionFromAssetBundle = loadMissionFromAssetBundle;
		
		MissionController missionController = MissionController.Instance;
		
		int score = missionController.Points + missionController.PointsVitalityBonus + missionController.PointsDifficultyBonus;
		
		GloryManager gloryManager = GloryManager.instance;
		
		long highScore = 0;
		
		if (gloryManager != null) {
			Glory glory = gloryManager.GetGloryById(currentMission);
			
			if (glory != null) {
				HighScore missionHighScore = (HighScore)glory;
				
				highScore = missionHighScore.Value;
				
				if (score > highScore) {
					gloryManager.UpdateGlory(currentMission, score);
				}
			}
			
			gloryManager.UpdateGlory("totalscore", score);
			gloryManager.UpdateGlory("totalheads", missionController.Heads);
			gloryManager.UpdateGlory("totalkills", missionController.Kills);
		}
		
		// Label order is points, vitality bonus, difficulty bonus, total, high score, kills of
		// total enemies, pickups of total pickups, then heads.
		missionCompleteHUD.statLabels[0].text = string.Format("{0:N0}", missionController.Points);
		missionCompleteHUD.statLabels[1].text = string.Format("{0:N0}", missionController.PointsVitalityBonus);
		missionCompleteHUD.statLabels[2].text = string.Format("{0:N0}", missionController.PointsDifficultyBonus);
		missionCompleteHUD.statLabels[3].text = string.Format("{0:N0}", score);
		missionCompleteHUD.statLabels[4].text = string.Format("{0:N0}", highScore);
		missionCompleteHUD.statLabels[5].text = string.Format("{0:N0}/{1:N0}", missionController.Kills, missionController.TotalEnemies);
		missionCompleteHUD.statLabels[6].text = string.Format("{0:N0}/{1:N0}", missionController.Pickups, missionController.TotalPickups);
		missionCompleteHUD.statLabels[7].text = string.Format("{0:N0}", missionController.Heads);
		
		missionCompleteHUD.continueButton.dismissMessage = missionCompleteHUD.contineButtonMessage;
		missionCompleteHUD.menuButton.dismissMessage = missionCompleteHUD.menuButtonMessage;
		
		playerHUD.Show(false);
		playerHUD.EnableInput(false);
		
		ShowJoysticks(false);
		
		missionCompleteHUD.Show(true);
		foreach (Behaviour b in missionCompleteHUD.showBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionCompleteFadedIn() {
		missionCompleteHUD.EnableInput(true);
	}
	
	private void OnMissionCompleteContinueButton() {
		// With quit false, LoadNextMission goes to nextMission once the overlay fades out.
		quit = false;
		
		missionCompleteHUD.EnableInput(false);
		
		foreach (Behaviour b in missionCompleteHUD.hideBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionCompleteQuitButton() {
		// With quit true, LoadNextMission loads the "menu" scene after the fade-out.
		quit = true;
		
		missionCompleteHUD.EnableInput(false);
		
		foreach (Behaviour b in missionCompleteHUD.hideBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionCompleteFadedOut() {
		missionCompleteHUD.Show(false);
		
		// The loading overlay is shown before the coroutine starts, so its labels are visible
		// while Update fills them.
		loadingHUD.Show(true);
		foreach (Behaviour b in loadingHUD.showBehaviours) {
			b.enabled = true;
		}
		
		StartCoroutine(LoadNextMission());
	}
#endregion
	
#region Mission Pause Logic
	public bool IsPaused {
		get {
			// True from Pause until OnMissionPauseFadedOut turns the pause camera off.
			return missionPauseHUD.IsVisible;
		}
	}
	
	public void Pause() {
		// Time stops first, and OnPaused listeners run before the overlay is built. Labels 0 to 3
		// come from the player and 4 to 7 from this mission, using the same score sum as the
		// complete screen.
		Time.timeScale = 0;
		
		if (OnPaused != null) {
			OnPaused();
		}
		
		SplatInstaHide();
		
		MissionController missionController = MissionController.Instance;
		
		int score = missionController.Points + missionController.PointsVitalityBonus + missionController.PointsDifficultyBonus;
		
		missionPauseHUD.statLabels[0].text = string.Format("{0:N0}", player.Level);
		missionPauseHUD.statLabels[1].text = string.Format("{0:N0}/{1:N0}", player.XP, player.XPForNextLevel);
		missionPauseHUD.statLabels[2].text = string.Format("{0:N0}", player.Generation);
		missionPauseHUD.statLabels[3].text = string.Format("{0:N0}", player.Heads);
		missionPauseHUD.statLabels[4].text = string.Format("{0:N0}", score);
		missionPauseHUD.statLabels[5].text = string.Format("{0:N0}", missionController.Kills);
		missionPauseHUD.statLabels[6].text = string.Format("{0:N0}", missionController.Pickups);
		missionPauseHUD.statLabels[7].text = string.Format("{0:N0}", missionController.Heads);
		
		missionPauseHUD.resumeButton.dismissMessage = missionPauseHUD.resumeButtonMessage;
		missionPauseHUD.menuButton.dismissMessage = missionPauseHUD.menuButtonMessage;
		
		playerHUD.Show(false);
		playerHUD.EnableInput(false);
		
		ShowJoysticks(false);
		
		missionPauseHUD.Show(true);
		foreach (Behaviour b in missionPauseHUD.showBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionResumeButton() {
		// Time and OnResumed are restored as soon as resume is pressed. The fade-out step restores
		// them again.
		Time.timeScale = 1;
		
		if (OnResumed != null) {
			OnResumed();
		}
		
		quit = false;
		
		missionPauseHUD.EnableInput(false);
		
		foreach (Behaviour b in missionPauseHUD.hideBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionPauseQuitButton() {
		// Time stays stopped until OnMissionPauseFadedOut, which sees quit and loads the menu.
		quit = true;
		
		missionPauseHUD.EnableInput(false);
		
		foreach (Behaviour b in missionPauseHUD.hideBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnMissionPauseFadedOut() {
		// Time must run again here, because LoadNextMission waits with WaitForSeconds, which uses
		// scaled time and would never finish at a time scale of 0.
		Time.timeScale = 1;
		
		if (OnResumed != null) {
			OnResumed();
		}
		
		missionPauseHUD.Show(false);
		missionPauseHUD.EnableInput(false);
		
		// With quit set, LoadNextMission takes its quit branch. Otherwise play resumes with the
		// player HUD and joysticks.
		if (quit) {
			loadingHUD.Show(true);
			foreach (Behaviour b in loadingHUD.showBehaviours) {
				b.enabled = true;
			}
	
			StartCoroutine(LoadNextMission());
		} else {
			playerHUD.Show(true);
			playerHUD.EnableInput(true);
			
			ShowJoysticks(true);
		}
	}
	
	private void OnMissionPauseFadedIn() {
		missionPauseHUD.EnableInput(true);
	}
#endregion
	
#region Level Loading Logic
	/// <summary>
	/// With quit set, it waits a second and loads "menu". An asset-bundle mission other than the
	/// two named here first downloads "levelpack1". Anything else waits a second and loads
	/// nextMission directly. With no AssetBundleManager it logs only in debug builds and loads
	/// nothing, leaving the loading overlay up.
	/// </summary>
	private IEnumerator LoadNextMission() {
		state = State.Loading;
	
		if (quit) {
			yield return new WaitForSeconds(1.0f);
			Application.LoadLevel("menu");
		} else if (loadMissionFromAssetBundle && nextMission != "infiltration" && nextMission != "bloodbath") {
			AssetBundleManager abm = AssetBundleManager.Instance;
			
			if (abm != null) {
				yield return new WaitForSeconds(1.0f);
				
				// Attached before LoadAsset runs, so the WWW object reaches this class when
				// loading begins and Update can show its progress.
				abm.OnAssetLoadStarted += HandleAbmOnAssetLoadStarted;
				
				yield return StartCoroutine(abm.LoadAsset("levelpack1"));
				
				// Clearing www switches the loading labels from download progress to "LOADING".
				www = null;
				
				yield return new WaitForSeconds(1.0f);

				Application.LoadLevel(nextMission);
			} else {
				if (Debug.isDebugBuild) {
					Debug.LogError("Asset bundle manager not found, so not able to load next scene");
				}
			}
		} else {
			yield return new WaitForSeconds(1.0f);
			
			Application.LoadLevel(nextMission);
		}
	}
	
	void Update() {
		// While a download is below completion, the progress shows two decimals: progress 0.4567
		// gives "45.67%" with "DOWNLOADING". At 1, or with no download, it shows "LOADING" and an
		// empty progress label.
		switch(state) {
		case State.Loading:
			if (www != null) {
				if (www.progress < 1) {
					loadingHUD.progressLabel.text = string.Format("{0:#0.00}%", (www.progress * 100));
					loadingHUD.loadingLabel.text = "DOWNLOADING";
				} else {
					loadingHUD.progressLabel.text = string.Empty;
					loadingHUD.loadingLabel.text = "LOADING";
				}
			} else {
				loadingHUD.progressLabel.text = string.Empty;
				loadingHUD.loadingLabel.text = "LOADING";
			}
			break;
		}
	}

	private void HandleAbmOnAssetLoadStarted(AssetBundleManager.Asset asset, WWW www) {
		this.www = www;
	}
#endregion
	
#region Keypad Logic
	/// <summary>
	/// ClearKeypad empties the entry without raising OnKeypadReset. Input stays off until
	/// OnKeypadFadedIn.
	/// </summary>
	public void ShowKeypad(string requiredSequence, GameObject objectOfInterest) {
		keypadRequiredSequence = requiredSequence;
		keypadObjectOfInterest = objectOfInterest;
		keypadHUD.keypadController.ClearKeypad();
		
		playerHUD.Show(false);
		playerHUD.EnableInput(false);
		
		ShowJoysticks(false);
		
		keypadHUD.Show(true);
		foreach (Behaviour b in keypadHUD.showBehaviours) {
			b.enabled = true;
		}
	}
	
	/// <summary>
	/// Enabling keypadController also turns on its child colliders through its OnEnable. The
	/// sequence event is subscribed here for a single entry, and its handler removes itself.
	/// </summary>
	private void OnKeypadFadedIn() {
		keypadHUD.EnableInput(true);
		
		foreach (UIButton button in keypadHUD.buttons) {
			button.collider.enabled = true;
		}
		
		keypadHUD.keypadController.enabled = true;
		
		KeypadController.OnKeypadSequenceEntered += HandleKeypadControllerOnKeypadSequenceEntered;
	}
	
	/// <summary>
	/// A match sends "OnKeypadSequenceCorrect" to the stored object. A miss sends
	/// "OnKeypadSequenceIncorrect" and resets the keypad, which raises OnKeypadReset. Either way
	/// the keypad then closes: the subscription is dropped, input and the controller are disabled,
	/// and HideKeypad runs half a second later.
	/// </summary>
	private void HandleKeypadControllerOnKeypadSequenceEntered(KeypadController keypad, string sequence) {
		if (sequence == keypadRequiredSequence) {
			keypadObjectOfInterest.SendMessage("OnKeypadSequenceCorrect");
		} else {
			keypadObjectOfInterest.SendMessage("OnKeypadSequenceIncorrect");
			keypad.ResetKeypad();
		}
		
		KeypadController.OnKeypadSequenceEntered -= HandleKeypadControllerOnKeypadSequenceEntered;
		
		keypadHUD.EnableInput(false);
		keypadHUD.keypadController.enabled = false;
		
		// Invoke finds HideKeypad by name, so renaming that method breaks the close.
		Invoke("HideKeypad", 0.5f);
	}
	
	public void HideKeypad() {
		foreach (Behaviour b in keypadHUD.hideBehaviours) {
			b.enabled = true;
		}
	}
	
	private void OnKeypadFadedOut() {
		keypadHUD.Show(false);
		
		// Enabling playerHUD input also re-evaluates the kit buttons.
		playerHUD.Show(true);
		playerHUD.EnableInput(true);
		
		ShowJoysticks(true);
	}
#endregion

#region Splat Logic
	public void Splat(string text, float duration, bool okIfPlayerDead = false) {
		// Ignored while the player is dead unless okIfPlayerDead is set. The coroutine is started
		// by name because SplatInstaHide stops it with StopCoroutine("_Splat"), which only reaches
		// coroutines started by name. A second call while one is running starts another run and
		// replaces the label text.
		if (okIfPlayerDead || !player.Stats.isDead) {
			splatHUD.splatLabel.text = text;
			StartCoroutine("_Splat", duration);
		}
	}
	
	/// <summary>
	/// Shows the splat and holds it for duration seconds, then enables the fade-out behaviours and
	/// gives them 0.5 s before hiding the camera. Both waits use scaled time, and destroyed or
	/// unassigned behaviours are skipped by the Unity null check.
	/// </summary>
	IEnumerator _Splat(float duration) {
		splatHUD.Show(true);
		
		foreach (Behaviour b in splatHUD.showBehaviours) {
			if (b) {
				b.enabled = true;
			}
		}
		
		yield return new WaitForSeconds(duration);
		
		foreach (Behaviour b in splatHUD.hideBehaviours) {
			if (b) {
				b.enabled = true;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		splatHUD.Show(false);
	}
	
	/// <summary>
	/// Stops every named _Splat run and hides the camera at once, without running the fade-out
	/// behaviours.
	/// </summary>
	private void SplatInstaHide() {
		StopCoroutine("_Splat");

		splatHUD.Show(false);
	}
	
	private void HandleRoomOnRoomCleared(Room room) {
		// Silent rooms show nothing. Other rooms show "ROOM CLEARED" for 3 seconds.
		if (!room.silent) {
			Splat("ROOM CLEARED", 3, false);
		}
	}
#endregion
}
