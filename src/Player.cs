/*
 * Holds player progression (level, XP, generation, heads, progress tag) and the counts of three
 * vitality kits, and saves and loads them through DataManager. Awake registers with the save
 * manager, loads stored values, looks up the kit goods, applies the bioscanner upgrade and raises
 * OnPlayerSpawned. Start then computes the XP threshold from the loaded level and applies the
 * stored difficulty to stats and auto-fire weapons. Kills of enemies and sentry guns award XP
 * scaled by difficulty, which can trigger LevelUp. Each kit count is split between a session count
 * and a stored virtual good; UseKit spends the session count first, and Save moves it into the
 * good.
 */
using UnityEngine;
using VirtualGoodsFramework;

[RequireComponent (typeof(Stats))]
[RequireComponent (typeof(PlayerVitalityKitHandler))]
public class Player : MonoBehaviour, IGetSaved {
 
	public enum Difficulty {
		Easy,
		Normal,
		Hard,
		Rediculous
	}

	public delegate void	PlayerHandler(Player player);	
	public delegate void PlayerIntHandler(Player player, int newValue);
	public delegate void PlayerVitalityKitUseHandler(VitalityKitType type);
	
	public static event PlayerHandler OnPlayerSpawned;

	public event PlayerIntHandler OnLevelChanged;
	public event PlayerIntHandler OnXPChanged;
	public event PlayerIntHandler OnGenerationChanged;
	public event PlayerIntHandler OnHeadsChanged;
	public event PlayerVitalityKitUseHandler OnVitalityKitUsed;
	
	
	/// <summary>
	/// Used only until Start replaces difficulty with the value read from PlayerPrefs.
	/// </summary>
	public Difficulty defaultDifficulty = Difficulty.Hard;
	
	/// <summary>
	/// The threshold at level n is xpFactor*(1+2+...+n). With the default 100, that gives 100 at
	/// level 1, 300 at level 2 and 600 at level 3. XP resets at each level-up, so each level needs
	/// more than the last.
	/// </summary>
	public int xpFactor = 100;
	
	public int healthPerLevel = 2;
	public int armorPerLevel = 1;
	public bool fullHealAtLevelUp = true;
	
	public AudioClip levelUpClip;
	
	public Renderer helmet;
	public FogOfWarRevealer fogOfWar;
	
	public ParticleEffectsController effectsController;
		
	private string progress = "infiltration";
	
	private	int level = 1;
	private int generation = 1;
	
	/// <summary>
	/// Session kit counts, added through the Add*Kit methods and not written to DataManager. Save
	/// moves them into the matching virtual goods and sets them back to zero.
	/// </summary>
	private int healthKitQuantityInstance; 
	private int armorKitQuantityInstance; 
	private int stimKitQuantityInstance; 	

	private int xp;
	private int heads;
	private int xpForNextLevel;
	
	public static GameObject instanceGO;
	
	private static Player instance;
	
	private Stats 						playerStats;
	private Armory						armory;
	private PlayerVitalityKitHandler 	playerVitalityKitHandler;
		
	private VirtualGood					healthKits;
	private VirtualGood					armorKits;
	private VirtualGood					stimKits;	
	
	private VirtualGoodsManager 		vgm;
	
	private Difficulty 					difficulty;
	
	private MissionController 			missionController;
	
	private void Awake() 
	{
		instanceGO = gameObject;
		
		playerStats 				= GetComponent<Stats>();
		playerVitalityKitHandler 	= GetComponent<PlayerVitalityKitHandler>();
		armory 						= GetComponent<Armory>();
		
		missionController 			= MissionController.Instance;
		
		difficulty = defaultDifficulty;
		
		GameSaveManager gsm = GameSaveManager.Instance;
		if (gsm != null) {
			gsm.Add(this);
		}
		
		// Load runs before the kit goods are looked up, and it touches only DataManager values.
		Load();
		
		vgm = VirtualGoodsManager.instance;
		if (vgm != null) {
			healthKits 	= vgm.FindGoodByName("health_kit");
			armorKits 	= vgm.FindGoodByName("armor_kit");
			stimKits 	= vgm.FindGoodByName("stim_kit");
			
			VirtualGood bioscanner = vgm.FindGoodByName("bioscanner");
			// Owning at least one bioscanner shows the helmet and widens the fog-of-war reveal
			// radius by 2.
			if( bioscanner != null && bioscanner.quantity > 0 ) {
				helmet.enabled = true;
				fogOfWar.radius += 2.0f;
			}			
		}	
		
		// Raised at the end of Awake, so listeners see loaded values. xpForNextLevel is not set
		// until Start.
		if (OnPlayerSpawned != null) {
			OnPlayerSpawned(this);
		}		
	}
	
	public static Player Instance {
		get {
			// The lookup is lazy, and Unity's null check also treats a destroyed player as
			// missing, so a new search runs.
			if (!instance)
				instance = FindObjectOfType(typeof(Player)) as Player;
			return instance;
		}
	}
	
	public void Save() 
	{
		DataManager dataManager = DataManager.instance;
		
		dataManager.SetInt("level", level);
		dataManager.SetInt("xp", xp);
		dataManager.SetInt("generation", generation);
		dataManager.SetInt("heads", heads);
		dataManager.SetString("progress", progress);
		
		// Give moves the session count into the stored good, and zeroing it means a second Save
		// does not give the kits twice. If the good was not found, the session count stays where
		// it is.
		if (healthKits != null) {
			healthKits.Give(healthKitQuantityInstance);
			healthKitQuantityInstance = 0;
		}

		if (armorKits != null) {
			armorKits.Give(armorKitQuantityInstance);
			armorKitQuantityInstance = 0;
		}
		
		if (stimKits != null) {
			stimKits.Give(stimKitQuantityInstance);
			stimKitQuantityInstance = 0;
		}
	}
	
	public void Load() 
	{
		DataManager dataManager = DataManager.instance;
		
		level = dataManager.GetInt("level", 1);
		xp = dataManager.GetInt("xp", 0);
		generation = dataManager.GetInt("generation", 1);
		heads = dataManager.GetInt("heads", 0);
		progress = dataManager.GetString("progress", "infiltration");
		
		// Every Load clears the showIntro flag.
		dataManager.SetInt("showIntro", 0);
	}
	
	private void Start() 
	{
		// Rebuilds the threshold for the loaded level. Level 3 with xpFactor 100 gives 100 + 200 +
		// 300 = 600.
		xpForNextLevel = xpFactor;
		for (int i = 2; i <= level; i++) {
			xpForNextLevel += i * xpFactor;
		}
		
		
		// The stored difficulty defaults to Normal when absent and overrides defaultDifficulty.
		difficulty = (Difficulty)PlayerPrefs.GetInt("difficulty", (int)Difficulty.Normal);
		
		switch (difficulty) {
		case Difficulty.Easy :
			playerStats.naturalWeaponM = 0.75f;
			playerStats.ballisticWeaponM = 0.75f;
			playerStats.energyWeaponM = 0.75f;
			playerStats.explosiveWeaponM = 0.75f;
			break;
		case Difficulty.Normal :
			playerStats.naturalWeaponM = 1.0f;
			playerStats.ballisticWeaponM = 1.0f;
			playerStats.energyWeaponM = 1.0f;
			playerStats.explosiveWeaponM = 1.0f;
			break;
		case Difficulty.Hard :
			playerStats.naturalWeaponM = 1.0f;
			playerStats.ballisticWeaponM = 1.0f;
			playerStats.energyWeaponM = 1.0f;
			playerStats.explosiveWeaponM = 1.0f;
			break;
		case Difficulty.Rediculous :
			playerStats.naturalWeaponM = 1.5f;
			playerStats.ballisticWeaponM = 1.5f;
			playerStats.energyWeaponM = 1.5f;
			playerStats.explosiveWeaponM = 1.5f;
			break;
		}
				
		foreach (Armory.Weapon weapon in armory.weapons) {
			AutoFire autoFire = weapon.AutoFire;
			if (autoFire != null) {
				// Auto-fire damage is scaled in place: Easy ×2, Normal ×1.5, Rediculous ×0.75.
				// Hard has no case and stays unchanged.
				switch (difficulty) {
				case Difficulty.Easy :
					autoFire.damagePerSecond *= 2;
					break;
				case Difficulty.Normal :
					autoFire.damagePerSecond *= 1.5f;
					break;
				case Difficulty.Rediculous :
					autoFire.damagePerSecond *= 0.75f;
					break;
				}
			}
		}		
	}
	
	private void OnEnable() 
	{
		Enemy.OnEnemyKilled += HandleEnemyOnEnemyKilled;
		SentryGun.OnSentryGunDestroyed += HandleSentryGunOnSentryGunDestroyed;
	}
	
	private void OnDisable() 
	{
		Enemy.OnEnemyKilled -= HandleEnemyOnEnemyKilled;
		SentryGun.OnSentryGunDestroyed -= HandleSentryGunOnSentryGunDestroyed;
	}
	
	/// <summary>
	/// Resets the values in memory only and notifies listeners. Unity also calls a method named
	/// Reset in the editor when the component is added or reset.
	/// </summary>
	private void Reset() 
	{
		level = 1;
		xp = 0;
		xpForNextLevel = xpFactor;
		
		if (OnLevelChanged != null) {
			OnLevelChanged(this, level);
		}
		
		if (OnXPChanged != null) {
			OnXPChanged(this, xp);
		}
	}
	
	public void ResetXP() 
	{
		Reset();
	}
	
	public Difficulty GameDifficulty {
		get {
			return difficulty;
		}
	}
	
	public void AwardXP(int amount) 
	{
		// Zero or negative amounts are ignored. Scaling is Easy 0.5, Normal 0.75, Hard 1 and
		// Rediculous 1.25, truncated toward zero, so 10 XP on Normal becomes 7.
		if (amount > 0) {
			switch (difficulty) {
			case Difficulty.Easy :
				amount = (int)(amount * 0.5f);
				break;
			case Difficulty.Normal :
				amount = (int)(amount * 0.75f);
				break;
			case Difficulty.Rediculous :
				amount = (int)(amount * 1.25f);
				break;
			}
				
			xp += amount;
			// An award grants at most one level. With a threshold of 100, 90 XP plus 30 reaches
			// 120: LevelUp sets xp to 0, then the leftover 20 is restored. A leftover above the
			// new threshold waits for the next award.
			if (xp >= xpForNextLevel) {
				int leftOverXp = xp - xpForNextLevel;
				LevelUp(1);
				xp = leftOverXp;
			}
			
			if (OnXPChanged != null) {
				OnXPChanged(this, xp);
			}
		}
	}
	
	public void LevelUp(int cnt)
	{
		// Each pass raises the threshold by the new level times xpFactor, grows max health and
		// armor, heals, broadcasts OnLeveledUp and writes the new values to DataManager.
		// OnLevelChanged fires once after all passes.
		for (int i = 0; i < cnt; i++) {
			if (levelUpClip) {
				AudioSource.PlayClipAtPoint(levelUpClip, transform.position); 
			}
			
			level++;
			xp = 0;
			xpForNextLevel += level * xpFactor;
			
			playerStats.maxHealth += healthPerLevel;
			if (fullHealAtLevelUp) {
				playerStats.HealFull();
			} else {
				// Without a full heal, the amount of max health just gained is passed to
				// HealthMod.
				playerStats.HealthMod(healthPerLevel, true);
			}
			playerStats.maxArmor += armorPerLevel;
									
			SendMessage("OnLeveledUp", SendMessageOptions.DontRequireReceiver);
				
			DataManager dataManager = DataManager.instance;
			dataManager.SetInt("level", level);
			dataManager.SetInt("xp", xp);
			dataManager.SetFloat("maxHealth", playerStats.maxHealth);
			dataManager.SetFloat("maxArmor", playerStats.maxArmor);
			
			effectsController.EmitParticles();
		}
		
		if (OnLevelChanged != null) {
			OnLevelChanged(this, level);
		}
	}
	
	public int Level {
		get {
			return level;
		}
	}

	public int XP {
		get {
			return xp;
		}
	}
	
	public int Heads {
		get {
			return heads;
		}
		// Also copies the count to the mission controller; PickupHead goes through this setter, so
		// both stay in step.
		set {
			heads = value;
			
			if (missionController != null) {
				missionController.Heads = value;
			}
			
			if (OnHeadsChanged != null) {
				OnHeadsChanged(this, heads);
			}
		}		
	}
	
	public int KitQuantity(VitalityKitType type)
	{
		switch (type) {
		case VitalityKitType.Health :
			return HealthKitQuantity; 
		case VitalityKitType.Armor :
			return ArmorKitQuantity;
		case VitalityKitType.Stim :
			return StimKitQuantity; 
		}
		
		// Any other kit type reports zero.
		return 0;
	}
	
	/// <summary>
	/// The total is the session count plus the stored good's quantity, or the session count alone
	/// if the good was not found.
	/// </summary>
	public int HealthKitQuantity {
		get {
			int val = healthKitQuantityInstance;
			if (healthKits != null) {
				val += healthKits.quantity;
			}
			return val;
		}
	}
	
	public void AddHealthKit(int amount) {
		healthKitQuantityInstance += amount;
	}
	
	public int ArmorKitQuantity {
		get {
			int val = armorKitQuantityInstance;
			if (armorKits != null) {
				val += armorKits.quantity;
			}
			return val;
		}
	}
	
	public void AddArmorKit(int amount) {
		armorKitQuantityInstance += amount;
	}	
	
	public int StimKitQuantity {
		get {
			int val = stimKitQuantityInstance;
			if (stimKits != null) {
				val += stimKits.quantity;
			}
			return val;
		}
	}
	
	public void AddStimKit(int amount) {
		stimKitQuantityInstance += amount;
	}
			
	private void PickupHead() 
	{
		Heads++;
	}
		
	public int XPForNextLevel {
		get {
			return xpForNextLevel;
		}
	}
	
	public int Generation {
		get {
			return generation;
		}
		set {
			generation = value;
			
			if (OnGenerationChanged != null) {
				OnGenerationChanged(this, generation);
			}
		}
	}

	public string Progress 
	{
		get { return progress;  }		
		set { progress = value; }
	}	
			
	private void HandleEnemyOnEnemyKilled(Enemy enemy)
	{
		AwardXP(enemy.XP);
	}	
	
	private void HandleSentryGunOnSentryGunDestroyed (SentryGun sentryGun)
	{
		AwardXP(sentryGun.XP);
	}
	
	/// <summary>
	/// A health kit needs stock and missing health, an armor kit needs stock and missing armor, and
	/// a stim needs stock while not invincible. The session count is spent before the stored good,
	/// and listeners hear about it only when a kit was actually used.
	/// </summary>
	public void UseKit(VitalityKitType type) {
		switch (type) {
		case VitalityKitType.Health :
			if (HealthKitQuantity > 0 && playerStats.health < playerStats.maxHealth) {
				playerVitalityKitHandler.OnVitalityKitUsed(type);
				
				if (healthKitQuantityInstance > 0) {
					healthKitQuantityInstance--;
				} else {
					healthKits.Spend(1);
				}
				
				if (OnVitalityKitUsed != null) {
					OnVitalityKitUsed(type);
				}
			} 
			
			break;
		case VitalityKitType.Armor :
			if (ArmorKitQuantity > 0 && playerStats.armor < playerStats.maxArmor) {
				playerVitalityKitHandler.OnVitalityKitUsed(type);
				
				if (armorKitQuantityInstance > 0) {
					armorKitQuantityInstance--;
				} else {				
					armorKits.Spend(1);
				}
				
				if (OnVitalityKitUsed != null) {
					OnVitalityKitUsed(type);
				}				
			} 
			
			break;
		case VitalityKitType.Stim :
			if (StimKitQuantity > 0 && !playerStats.invincible ) {
				playerVitalityKitHandler.OnVitalityKitUsed(type);
				
				if (stimKitQuantityInstance > 0) {
					stimKitQuantityInstance--;
				} else {
					stimKits.Spend(1);
				}
				
				if (OnVitalityKitUsed != null) {
					OnVitalityKitUsed(type);
				}				
			} 
			
			break;
		}
	}
	
	public Stats Stats {
		get {
			return playerStats;
		}
	}
}
