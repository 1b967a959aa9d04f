/*
 * Drives the multiplayer HUD for the locally owned player. Once that player spawns, it subscribes
 * to health, armor, kill, clock and weapon events so that labels and sliders follow them. The
 * room's custom properties "k" and "t" give the kill goal and the match length in minutes. Pausing
 * hides the player HUD and joysticks and runs the pause panel's show behaviours. The resume and
 * quit buttons run its hide behaviours, and the faded-out callback then either restores play or
 * shows the loading HUD and returns to the menu after one second. Splat messages show a label for
 * a set time and then hide it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class HUDControllerMP : MonoBehaviour {
	public delegate void HUDControllerHandler();
	
	public event HUDControllerHandler OnPaused;
	/// <summary>
	/// Raised from OnMissionResumeButton and again from OnMissionPauseFadedOut, whether the player
	/// resumed or quit.
	/// </summary>
	public event HUDControllerHandler OnResumed;
	
	/// <summary>
	/// The quit button sets this and the resume button clears it. OnMissionPauseFadedOut reads it
	/// to choose between loading the menu and returning to play.
	/// </summary>
	private bool quit;
	
	public enum State	{ Normal, Loading }
	/// <summary>
	/// Only LoadMainMenu moves this to Loading, and Update reads it to fill in the loading labels.
	/// </summary>
	private State state;
	
	#region HUD element containers
	[Serializable]
	public class HUDElements {
		public Camera camera;
		public UICamera uiCamera;
		
		public UnityEngine.Behaviour[] hideBehaviours;
		public UnityEngine.Behaviour[] showBehaviours;
		public UIButton[] buttons;
		
		/// <summary>
		/// Toggles only the camera and leaves input untouched, so callers pair it with EnableInput.
		/// </summary>
		public void Show(bool show) {
			if(camera != null) {
				camera.enabled = show;
			}
		}
		
		public bool IsVisible { 
			get {
				if(camera != null) {
					return camera.enabled;
				}
				
				return false;
			}
		}
		
		/// <summary>
		/// Toggles the UI camera and every non-null button's collider. The buttons array itself
		/// must not be null, or the foreach throws.
		/// </summary>
		public virtual void EnableInput(bool enable) {
			if(uiCamera != null) {
				uiCamera.enabled = enable;
			}
			
			foreach(UIButton button in buttons) {
				if(button != null) {
					button.collider.enabled = enable;
				}
			}
		}
	}
	
	[Serializable]
	public class PlayerHUDElements : HUDElements {
		
		public delegate void EnableInputDelegate();
		public EnableInputDelegate EnableInputHandler;
		
		/// <summary>
		/// The handler runs only when input is turned on, after the base class has enabled the
		/// colliders.
		/// </summary>
		public override void EnableInput(bool enable) {
			base.EnableInput(enable);
			
			if(enable && EnableInputHandler != null){
				EnableInputHandler();
			}
		}
	}

	[Serializable]
	public class MissionCompleteHUDElements : HUDElements {
		public UILabel titleLabel;
		public UIDraggablePanel informationPanel;
		public UILabel[] statLabels;
		
		public ButtonDismissMP continueButton;
		public string contineButtonMessage;
		
		public ButtonDismissMP menuButton;
		public string menuButtonMessage;
	}
	
	[Serializable]
	public class MissionPausedHUDElements : HUDElements {
		public UILabel titleLabel;
		public UIDraggablePanel informationPanel;
		public UILabel[] statLabels;
		
		public ButtonDismissMP resumeButton;
		public string resumeButtonMessage;
		
		public ButtonDismissMP menuButton;
		public string menuButtonMessage;
	}
	
	[Serializable]
	public class LoadingHUDElements : HUDElements {
		public UILabel loadingLabel;
		public UILabel progressLabel;
	}
	
	[Serializable]
	public class SplatHUDElements : HUDElements{
	    public UILabel splatLabel;
	}
	#endregion
	
	public PlayerHUDElements playerHUD;
	public MissionPausedHUDElements missionPauseHUD;
	public MissionCompleteHUDElements missionCompleteHUD;
	public LoadingHUDElements loadingHUD;
	public SplatHUDElements splatHUD;
	
	public UILabel healthValueLabel;
	public UISlider healthValueSlider;
	
	public UILabel armorValueLabel;
	public UISlider armorValueSlider;
	
	public UILabel killsLabel;
	public UISlider killsSlider;
	
	public UILabel clockLabel;
	public UISlider clockSlider;
	
	public UIButton[] armoryButtons;
    public UILabel[] armoryAmmoLabels;
    private int selectedWeapon = 0;
	
	private Stats playerStats;
	private PlayerMP player;
	private Armory armory;
	
	private VirtualGoodsManager vgm;
	private VirtualGoodsFramework.VirtualGood healthKits;
	private VirtualGoodsFramework.VirtualGood armorKits;
	private VirtualGoodsFramework.VirtualGood stimKits;
	
	/// <summary>
	/// Set when the player dies so that health and armor changes stop updating the HUD. Only
	/// OnPlayerRespawned clears it.
	/// </summary>
	private bool lockPlayerVitals;
	
	/// <summary>
	/// Unity's overloaded bool test also treats a destroyed instance as missing, so a fresh
	/// FindObjectOfType search replaces it.
	/// </summary>
	public static HUDControllerMP Instance {
		get {
			if(!_instance) {
				_instance = FindObjectOfType(typeof(HUDControllerMP)) as HUDControllerMP;
			}
			return _instance;
		}
	}
	
	private static HUDControllerMP _instance;
	
	private void Awake() {
		PlayerMP.OnPlayerSpawned += HandlePlayerMPOnPlayerSpawned;
	}
	
	private void HandlePlayerMPOnPlayerSpawned (PlayerMP player)
	{
		// Only the local player's spawn counts. Unsubscribing here makes NetworkStart run once.
		if(PhotonView.Get(player).isMine) {
			PlayerMP.OnPlayerSpawned -= HandlePlayerMPOnPlayerSpawned;
			NetworkStart(player);
		}		
	}
	
	private void NetworkStart(PlayerMP p) {
		playerHUD.Show(true);
		playerHUD.EnableInput(true);
		ArenaManager.OnGameStart += HandleArenaManagerOnGameStart;
		ArenaManager.OnGameStarting += HandleArenaManagerOnGameStarting;
		ArenaManager.OnClockTick += HandleArenaManagerOnClockTick;
		
		player = p;
		// Every call so far comes from HandlePlayerMPOnPlayerSpawned, which already passed this
		// check.
		if(PhotonView.Get(player).isMine) {
			player.OnLevelChanged += HandlePlayerOnLevelChanged;
			
			this.playerStats = player.Stats;
			this.playerStats.OnHealthChanged += new Stats.StatsFloatHandler (HandlePlayerStatsOnHealthChanged);
			healthValueLabel.text = string.Format("{0}/{1}", (int) playerStats.health, (int) playerStats.maxHealth);
			healthValueSlider.sliderValue = playerStats.health / playerStats.maxHealth;
			
			playerStats.OnArmorChanged += new Stats.StatsFloatHandler (HandlePlayerStatsOnArmorChanged);
			armorValueLabel.text = string.Format("{0}/{1}", (int) playerStats.armor, (int) playerStats.maxArmor);
			armorValueSlider.sliderValue = playerStats.armor / playerStats.maxArmor;
			
			Vector3 scale;
			// Unboxing the property throws if "k" is missing or is not an int.
			int killsGoal = (int) PhotonNetwork.room.customProperties[ "k" ];
			killsLabel.text = string.Format("0/{0}", killsGoal);
			killsSlider.sliderValue = 0;
			scale = killsSlider.transform.localScale;
			// A negative x scale mirrors the slider horizontally. Every update that changes the
			// slider value reapplies it.
			scale.x = -Mathf.Abs(scale.x);
			killsSlider.transform.localScale = scale;
			
			// For example, "t" = 5 gives 300 seconds, so minutes = 5, secs = 0 and the label reads
			// "5:00".
			int numPlayerMinutes = (int) PhotonNetwork.room.customProperties[ "t" ]; int seconds = numPlayerMinutes * 60;
			var minutes = (int)(seconds / 60.0);
	        var secs = seconds - (minutes * 60);
			
			clockLabel.text = string.Format("{0}:{1:00}", minutes, secs);
			clockSlider.sliderValue = 1;
			scale = clockSlider.transform.localScale;
			scale.x = -Mathf.Abs(scale.x);
			clockSlider.transform.localScale = scale;
			
			playerStats.OnDied += HandlePlayerStatsOnDied;
			Armory.OnWeaponSelected += HandleArmoryOnWeaponSelected;
			armory = player.GetComponentInChildren<Armory>();
			
			foreach (Armory.Weapon weap in armory.weapons) {
				weap.OnAutoFireWeaponAmmoChange += HandleWeaponOnAutoFireWeaponAmmoChange;
			}
			
			// Shows the current weapon's button and ammo count as soon as the HUD starts.
			UpdateWeaponButtonSelection(armory);
			
			KillCounterMP kills = player.GetComponent<KillCounterMP>();
			if(kills != null) {
				kills.OnNumKillsChanged += HandleKillCounterOnNumKillsChanged;
			}
		}
	}
	
	/// <summary>
	/// Static events keep a reference to this component, so every subscription is removed here,
	/// including the per-weapon ammo handlers.
	/// </summary>
	private void OnDestroy() {
		PlayerMP.OnPlayerSpawned -= HandlePlayerMPOnPlayerSpawned;
		ArenaManager.OnGameStart -= HandleArenaManagerOnGameStart;
		ArenaManager.OnGameStarting -= HandleArenaManagerOnGameStarting;
		ArenaManager.OnClockTick -= HandleArenaManagerOnClockTick;
		
		if(player != null) {
			player.OnLevelChanged -= HandlePlayerOnLevelChanged;
		}
		
		if(playerStats != null) {
			playerStats.OnHealthChanged -= HandlePlayerStatsOnHealthChanged;
			playerStats.OnArmorChanged -= HandlePlayerStatsOnArmorChanged;
			playerStats.OnDied -= HandlePlayerStatsOnDied;
		}
		
		Armory.OnWeaponSelected -= HandleArmoryOnWeaponSelected;
		
		if(armory != null) {
			foreach (Armory.Weapon weap in armory.weapons) {
				weap.OnAutoFireWeaponAmmoChange -= HandleWeaponOnAutoFireWeaponAmmoChange;
			}
		}
	}
	
	/// <summary>
	/// For example, 3 kills with a goal of 10 gives the label "3/10" and a slider value of 0.3.
	/// </summary>
	private void HandleKillCounterOnNumKillsChanged (KillCounterMP playerKillCounter)
	{
		int killsGoal = (int) PhotonNetwork.room.customProperties[ "k" ];
		killsLabel.text = string.Format("{0}/{1}", playerKillCounter.Kills, killsGoal);
		killsSlider.sliderValue = (float) playerKillCounter.Kills / (float) killsGoal;
		
		Vector3 scale = killsSlider.transform.localScale;
		scale.x = -Mathf.Abs(scale.x);
		killsSlider.transform.localScale = scale;
	}
	
	private void HandleArenaManagerOnGameStart (){
		Splat( "FIGHT!", 2.0f );
	}
	
	private void HandleArenaManagerOnGameStarting (int secondsToGo){
		Splat( string.Format( "STARTS IN {0} SECONDS!", secondsToGo ), 0.85f );
	}
	
	private void HandleArenaManagerOnClockTick (int secondsToGo)
	{
		// For example, 125 seconds gives minutes = 2 and seconds = 5, shown as "2:05". With "t" =
		// 5 the slider becomes 125/300, about 0.417.
		var minutes = (int)(secondsToGo / 60.0);
        var seconds = secondsToGo - (minutes * 60);
		
		clockLabel.text = string.Format("{0}:{1:00}", minutes, seconds);
		clockSlider.sliderValue = (float) secondsToGo / (float) ((int)PhotonNetwork.room.customProperties[ "t" ] * 60);
		
		Vector3 scale = clockSlider.transform.localScale;
		scale.x = -Mathf.Abs(scale.x);
		clockSlider.transform.localScale = scale;
	}
	
	private Joystick[] joysticks;
	/// <summary>
	/// The joysticks are found once and cached. Their textures draw only when the PlayerPrefs key
	/// "show-thumbpads" (default 1) equals 1, but the components are toggled either way.
	/// </summary>
	private void ShowJoysticks(bool show) {
		if(joysticks == null) {
			joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
		}
		
		if(joysticks != null) {
			bool thumbpadsEnabled = PlayerPrefs.GetInt("show-thumbpads", 1) == 1;
		
			foreach(Joystick joy in joysticks) {
				joy.guiTexture.enabled = show && thumbpadsEnabled;
				joy.enabled = show;
			}
		}
	}
	
	private void HandlePlayerStatsOnDied (Stats stats)
	{
		lockPlayerVitals = true;
	}
	
	private void OnPlayerRespawned() {
		lockPlayerVitals = false;
	}
	
	private void HandlePlayerStatsOnArmorChanged (Stats stats, float newValue)
	{
		// Changes are ignored while the vitals are locked. The label truncates the value to an
		// int.
		if(!lockPlayerVitals) {
			armorValueLabel.text = string.Format("{0}/{1}", (int) newValue, (int) stats.maxArmor);
			armorValueSlider.sliderValue = newValue / playerStats.maxArmor;
		}
	}
	
	private void HandlePlayerStatsOnHealthChanged (Stats stats, float newValue)
	{
		if(!lockPlayerVitals) {
			healthValueLabel.text = string.Format("{0}/{1}", (int) newValue, (int) stats.maxHealth);
			healthValueSlider.sliderValue = newValue / playerStats.maxHealth;
		}
	}

	/// <summary>
	/// Refreshes both bars from the current stats, even while the vitals are locked.
	/// </summary>
	private void HandlePlayerOnLevelChanged (PlayerMP player, int newValue)
	{
		healthValueLabel.text = string.Format("{0}/{1}", (int) playerStats.health, (int) playerStats.maxHealth);
		healthValueSlider.sliderValue = playerStats.health / playerStats.maxHealth;
		
		armorValueLabel.text = string.Format("{0}/{1}", (int) playerStats.armor, (int) playerStats.maxArmor);
		armorValueSlider.sliderValue = playerStats.armor / playerStats.maxArmor;
	}
	
	/// <summary>
	/// Deactivates every armory button, then activates the one at the current weapon index. The
	/// ammo label stays hidden for infinite-ammo weapons, so both arrays must be indexed by weapon
	/// index.
	/// </summary>
	private void UpdateWeaponButtonSelection(Armory armory) {
		foreach(UIButton button in armoryButtons) {
			button.gameObject.SetActive(false);
		}
		
		armoryButtons[armory.CurrentWeaponIndex].gameObject.SetActive(true);
		armoryAmmoLabels[armory.CurrentWeaponIndex].text = "" + armory.CurrentWeapon.CurrentAmmoAmount;
		armoryAmmoLabels[armory.CurrentWeaponIndex].gameObject.SetActive(!armory.CurrentWeapon.infiniteAmmo);
	}
	
	public void CycleWeaponForward() {
		if(armory != null) {
			armory.SelectNextWeapon();
			UpdateWeaponButtonSelection(armory);
		}
	}
	
	private void HandleArmoryOnWeaponSelected (Armory armory, Armory.Weapon weapon)
	{
		UpdateWeaponButtonSelection(armory);
	}
	
	private void HandleWeaponOnAutoFireWeaponAmmoChange (Armory.Weapon weapon)
	{
		// Other weapons' labels are refreshed by UpdateWeaponButtonSelection when those weapons
		// are selected.
		if(armory.CurrentWeapon == weapon) {
			armoryAmmoLabels[armory.CurrentWeaponIndex].text = "" + weapon.CurrentAmmoAmount;
		}
	}
	
	public bool IsPaused { get { return missionPauseHUD.IsVisible; } }
	
	/// <summary>
	/// Input on the pause panel is not enabled here. It waits for OnMissionPauseFadedIn.
	/// </summary>
	public void Pause() {
		if(OnPaused != null) {
			OnPaused();
		}
		
		SplatInstaHide();
		
		missionPauseHUD.resumeButton.dismissMessage = missionPauseHUD.resumeButtonMessage;
		missionPauseHUD.menuButton.dismissMessage = missionPauseHUD.menuButtonMessage;
		
		playerHUD.Show(false);
		playerHUD.EnableInput(false);
		ShowJoysticks(false);
		missionPauseHUD.Show(true);
		
		foreach(UnityEngine.Behaviour behaviour in missionPauseHUD.showBehaviours) {
			behaviour.enabled = true;
		}
	}
	
	private void OnMissionResumeButton() {
		if(OnResumed != null) {
			OnResumed();
		}
		
		quit = false;
		
		// Pause input is disabled at once so a second press cannot register during the fade. The
		// panel stays shown until OnMissionPauseFadedOut.
		missionPauseHUD.EnableInput(false);
		
		foreach(UnityEngine.Behaviour behaviour in missionPauseHUD.hideBehaviours) {
			behaviour.enabled = true;
		}
	}
	
	private void OnMissionPauseQuitButton() {
		quit = true;
		
		missionPauseHUD.EnableInput(false);
		
		foreach(UnityEngine.Behaviour behaviour in missionPauseHUD.hideBehaviours) {
			behaviour.enabled = true;
		}
	}
	
	private void OnMissionPauseFadedOut() {
		if(OnResumed != null) {
			OnResumed();
		}
		
		missionPauseHUD.Show(false);
		missionPauseHUD.EnableInput(false);
		
		// Quitting switches to the loading HUD. Otherwise the player HUD, its input and the
		// joysticks come back.
		if(quit) {
			loadingHUD.Show(true);
			foreach(UnityEngine.Behaviour behaviour in loadingHUD.showBehaviours) {
				behaviour.enabled = true;
			}

			StartCoroutine(LoadMainMenu());
		}
		else {
			playerHUD.Show(true);
			playerHUD.EnableInput(true);
			
			ShowJoysticks(true);
		}
	}
	
	private void OnMissionPauseFadedIn() {
		missionPauseHUD.EnableInput(true);
	}
	
	private IEnumerator LoadMainMenu() {
		// State is set first so that Update shows loading text during the one-second wait.
		state = State.Loading;

		yield return new WaitForSeconds(1.0f);
		
		ArenaManager.ReturnToMenu();
	}
	
	private void Update() {
		switch(state) {
		case State.Normal:
			break;
		case State.Loading:
			if(www != null) {
				if(www.progress < 1.0f) {
					// For example, a progress of 0.4567 displays as "45.67%".
					loadingHUD.progressLabel.text = string.Format("{0:#0.00}%", www.progress * 100.0f);
					loadingHUD.loadingLabel.text = "DOWNLOADING";
				}
				else {
					loadingHUD.progressLabel.text = string.Empty;
					loadingHUD.loadingLabel.text = "LOADING";
				}
			}
			else {
				loadingHUD.progressLabel.text = string.Empty;
				loadingHUD.loadingLabel.text = "LOADING";
			}
			break;
		}
	}
	
	private WWW www;
	
	private void HandleAbmOnAssetLoadStarted(AssetBundleManager.Asset asset, WWW www) {
		// Keeps the download so that Update can report its progress while loading.
		this.www = www;
	}
	
	public void Splat(string text, float duration, bool okIfPlayerDead = false) {
	    // Skipped while the local player is dead unless okIfPlayerDead is set. The player field
	    // must already be set by NetworkStart.
	    if(okIfPlayerDead || !player.Stats.isDead) {
			StartCoroutine(_Splat(text, duration));
		}
	}
	
	/// <summary>
	/// Shows the label, waits for the given duration, starts the hide behaviours, and allows them
	/// 0.5 s before the camera turns off. Null behaviours are skipped.
	/// </summary>
	private IEnumerator _Splat(string text, float duration) {
		//show
		splatHUD.splatLabel.text = text;
		splatHUD.Show( true );
		foreach( Behaviour behaviour in splatHUD.showBehaviours )
			if( behaviour )
				behaviour.enabled = true;
		
		yield return new WaitForSeconds( duration );
		
		//hide
		foreach( Behaviour behaviour in splatHUD.hideBehaviours )
			if( behaviour )
				behaviour.enabled = true;
		
		yield return new WaitForSeconds( 0.5f );
		splatHUD.Show( false );
	}
	
	
	/// <summary>
	/// Hides the splat camera at once so that no message shows over the pause panel.
	/// </summary>
	private void SplatInstaHide() {
		StopCoroutine( "_Splat" );
		splatHUD.Show( false );
	}

	private void HandleRoomOnRoomCleared (Room room)
	{
		// Silent rooms produce no splat.
		if( !room.silent )
		{
			Splat( "ROOM CLEARED", 3.0f );
		}
	}
}
