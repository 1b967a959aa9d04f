/*
 * Holds one object's health, armor and ammo and applies damage to them. The three-argument
 * OnDamage scales a hit by the weapon multiplier, lets armor absorb it first and takes the rest
 * from health. It then fires signals, events and effects, and returns true only for the hit that
 * kills. In multiplayer, OnNetworkDamage forwards damage to the owner of the hit view by RPC; a
 * kill is reported to the shooter's owner and health is synced to all clients. The component is
 * disabled in Start, and damage re-enables it when regenerateHealth is set. OnEnable then starts
 * regeneration, and Update stops it once health is full.
 */
using UnityEngine;
using System.Collections;

public class Stats: MonoBehaviour, IGetSaved
{
	public bool reportToMissionController = true;
	public float maxHealth = 100f;
	public float health = 100f;
	public float healthRegenerateSpeed = 0.1f;
	public bool regenerateHealth = false;
	public float maxArmor = 0f;
	public float armor = 0f;
	public float armorAbsorptionFactor = 1f;
	public PlaySound armorSound;
	public int maxAmmo = 1000;
	public int ammo = 100;
	
	public float naturalWeaponM = 1f;
	public float ballisticWeaponM = 1f;
	public float energyWeaponM = 1f;
	public float explosiveWeaponM = 1f;
	public float chemicalWeaponM = 1f;
	
	public GameObject damagePrefab;
	public Transform damageEffectTransform;
	public float damageEffectMultiplier = 1f;
	public bool damageEffectCentered = true;
	/// <summary>
	/// Set in Awake when damagePrefab is given, and used to push an off-centre damage effect
	/// outward from the object.
	/// </summary>
	private float colliderRadiusHeuristic = 1f;
	
	public GameObject scorchMarkPrefab;
	[HideInInspector]
	public GameObject scorchMark;
	
	public SignalSender damageSignals;
	public SignalSender dieSignals;
	
	private float lastDamageTime;
	
	private float damageEffectCenterYOffset;
	private ParticleEmitter damageEffect;

	private PhotonView pv;
	
	public bool isPersisted = false;
	
	private PlayerNameTag nameTag;
	
	public delegate void StatsFloatHandler(Stats stats, float newValue);
	public event StatsFloatHandler OnHealthChanged;
	public event StatsFloatHandler OnArmorChanged;
	
	public delegate void StatsBoolHandler(Stats stats, bool newValue);
	public event StatsBoolHandler OnInvinsibleChanged;
	
	public delegate void StatsHandler(Stats stats);
	public event StatsHandler OnDied;
	
	public bool fullyRegenerated = false;
	
	public bool invincible;
	public Transform invincibleField;
	
	private bool connected;
	
	public bool isDead;
	
	void Awake()
	{
		if(damagePrefab)
		{
			if (damageEffectTransform == null) {
				damageEffectTransform = transform;
			}
			
			GameObject go = Spawner.Spawn(damagePrefab, Vector3.zero, Quaternion.identity);
			go.transform.parent = damageEffectTransform;
			go.transform.localPosition = Vector3.zero;
			damageEffect = go.particleEmitter;
			
			Vector2 horizontalExtents = new Vector2 (collider.bounds.extents.x, collider.bounds.extents.z); // pretty ugly, Vector2 doesnt like to be initialized with Vector3 .. a recurring problem
			// Half the length of the horizontal extents. For example, extents x = 3 and z = 4 give
			// a magnitude of 5, so the heuristic is 2.5.
			colliderRadiusHeuristic = horizontalExtents.magnitude * 0.5f;
			damageEffectCenterYOffset = collider.bounds.extents.y;
		}
		
		if(scorchMarkPrefab)
		{
			scorchMark = Instantiate(scorchMarkPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			// The scorch mark starts inactive; OnDamage shows and repositions it.
			scorchMark.SetActive(false);
		}
		
		if(invincibleField) {
			invincibleField.gameObject.SetActive(false);
		}
		
		// Persisted objects register with the save manager if one exists, then load stored values.
		// Load itself does nothing while connected to Photon.
		if(isPersisted)
		{
			GameSaveManager gameSaveManager = GameSaveManager.Instance;
			if(gameSaveManager != null)
				gameSaveManager.Add(this);
			
			Load();
		}
		
		// hard checking multiplayer
		if(PhotonNetwork.connected) {
			connected = true;
			
			nameTag = GetComponent<PlayerNameTag>();
			
			health = PlayerSettingsManagerMP.Instance.startingHealth;
			armor = PlayerSettingsManagerMP.Instance.startingArmor;
			
			pv = PhotonView.Get(this);
		}
	}
	
	void Start()
	{
		// Kept disabled until damage enables it, because becoming enabled is what starts
		// regeneration through OnEnable.
		enabled = false;
		
		// Only objects that are not tagged Player and carry an Enemy component add to the
		// mission's enemy count.
		if(reportToMissionController && tag != "Player" && GetComponent<Enemy>() != null)
		{
			MissionController controller = MissionController.Instance;
			if(controller != null) {
				controller.TotalEnemies ++;
			}
		}
	}
	
	public void Save()
	{
		if(!PhotonNetwork.connected)
		{
			DataManager dataManager = DataManager.instance;
			dataManager.SetFloat("maxHealth", maxHealth);
			dataManager.SetFloat("health", health);
			dataManager.SetFloat("maxArmor", maxArmor);
			dataManager.SetFloat("armor", armor);
		}
	}
	
	public void Load()
	{
		if(!PhotonNetwork.connected)
		{
			DataManager dataManager = DataManager.instance;
			// Each key is read with a default argument: 100 for maxHealth, health and maxArmor,
			// and 25 for armor.
			maxHealth = dataManager.GetFloat("maxHealth", 100f);
			health = dataManager.GetFloat("health", 100f);
			maxArmor = dataManager.GetFloat("maxArmor", 100f);
			armor = dataManager.GetFloat("armor", 25f);
		}
	}
	
	/// <summary>
	/// When the view's id equals shooteeID, the damage is applied here through the four-argument
	/// OnDamage. Otherwise DoNetworkDamage runs on the client that owns shooteeID. A hit marker
	/// flashes if this object has a name tag.
	/// </summary>
	public void OnNetworkDamage(float amount, Vector3 fromDirection, WeaponType weaponType, PhotonView photonView, int shooteeID)
	{
		int photonViewID = photonView.viewID.ID;
		if (photonViewID == shooteeID) {
			OnDamage(amount, fromDirection, weaponType, photonViewID);
		} else {
			pv.RPC("DoNetworkDamage", PhotonView.Find(shooteeID).owner, amount, fromDirection, (int)weaponType, photonView.viewID.ID);
		}
		
		if(nameTag != null)
			StartCoroutine(HitMarker());
	}
	
	/// <summary>
	/// Uses the same routing as the overload above but takes the shooter's view id directly.
	/// </summary>
	public void OnNetworkDamage(float amount, Vector3 fromDirection, WeaponType weaponType, int photonViewID, int shooteeID)
	{
		if (photonViewID == shooteeID) {
			OnDamage(amount, fromDirection, weaponType, photonViewID);
		} else {
			pv.RPC("DoNetworkDamage", PhotonView.Find(shooteeID).owner, amount, fromDirection, (int)weaponType, photonViewID);
		}
		
		if(nameTag != null)
			StartCoroutine(HitMarker());
	}
	
	[RPC]
	void DoNetworkDamage(float damage, Vector3 direction, int type, int shooterID)
	{
		// The && chain short-circuits. OnDamage runs only on the owning client and only with a
		// nonzero shooter. The kill RPC and the health sync go out only when that hit killed and
		// the arena game is running.
		if (pv.isMine && shooterID != 0 && OnDamage(damage, direction, (WeaponType)type) && ArenaManager.gameRunning)
		{
			pv.RPC("RegisterDeathWithShooter", PhotonView.Find(shooterID).owner, shooterID);
			pv.RPC("SyncHealthOverNetwork", PhotonTargets.All, health);
		}
	}
	
	public void OnDamage(float amount, Vector3 fromDirection, WeaponType weaponType, int shooterID)
	{
		// Objects that are already dead ignore further damage, so no second kill is reported.
		if(isDead)
			return;
		
		if (shooterID != 0) {
			// A shooter id of -1 is replaced with this object's own view id.
			shooterID = shooterID == -1 ? pv.viewID.ID : shooterID;
			if(OnDamage(amount, fromDirection, weaponType) && ArenaManager.gameRunning)
				pv.RPC("RegisterDeathWithShooter", PhotonView.Find(shooterID).owner, shooterID);
		} else { // normal game damage (same computer)
			OnDamage(amount, fromDirection, weaponType);
		}
	}
	
	public bool OnDamage(float amount, Vector3 fromDirection, WeaponType weaponType)
	{
		if(invincible)
			return false;
		
		// While connected, only the owning client applies damage; other clients receive health
		// through SyncHealthOverNetwork.
		if (amount <= 0 || isDead || ((PhotonNetwork.connected && !pv.isMine))) {
			return false;
		}
		
		// Weapon types not listed here keep the unscaled amount.
		switch (weaponType)
		{
			case WeaponType.Natural:
				amount *= naturalWeaponM;
				break;
			case WeaponType.Ballistic:
				amount *= ballisticWeaponM;
				break;
			case WeaponType.Energy:
				amount *= energyWeaponM;
				break;
			case WeaponType.Explosive:
				amount *= explosiveWeaponM;
				break;
			case WeaponType.Chemical:
				amount *= chemicalWeaponM;
				break;
		}

		// Armor soaks the scaled hit and any excess spills into health. For example, with armor
		// 10, factor 0.5 and a hit of 30, the amount becomes 15 and armor falls to -5. That sends
		// 5 to health and resets armor to 0.
		if (armor > 0) {
			amount *= armorAbsorptionFactor;
			armor -= amount;
			if (armor < 0) {
				amount = -armor;
				armor = 0;
			} else {
				amount = 0;
			}
			if(OnArmorChanged != null)
				OnArmorChanged(this, armor);
			
			if(armorSound)
				armorSound.SendMessage("OnSignal");
			
			// armor absorbed enough damage
			if (amount <= 0) {
				// A fully absorbed hit returns here, skipping health, damage signals, the OnHit
				// message and all effects.
				return false;
			}
		}

		health -= amount;
		damageSignals.SendSignals(this);
		lastDamageTime = Time.time;
		
		if(OnHealthChanged != null) {
			OnHealthChanged(this, health);
		}
		
		SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
		
		// Health is clamped at zero. dieSignals and OnDied fire only once, because isDead blocks
		// every later hit.
		if (health <= 0) {
			health = 0;
			isDead = true;
			dieSignals.SendSignals(this);
			
			// stop regenerating
			enabled = false;
			
			if(OnDied != null) {
				OnDied(this);
			}
		}
		
		if (healthRegenerateSpeed > 0 && !isDead) {
			// start regenerating health but only after fully damaged
			fullyRegenerated = false;
			// Switching enabled from false to true calls OnEnable, which starts a new regeneration
			// coroutine. If the component is already enabled, the running coroutine simply
			// continues.
			enabled = regenerateHealth;
		}
		
		
		if (damageEffect) {
			// A zero direction skips the effect. When connected, the RPC plays the effect on every
			// client, including this one.
			if(fromDirection != Vector3.zero) {
				if(connected) {
					pv.RPC("PlayNetworkDamageEffect", PhotonTargets.All, fromDirection);
				} else {
					PlayDamageEffect(fromDirection);
				}
			}
		}
		
		if (scorchMark) {
			scorchMark.SetActive(true);
			
			// Takes the collider bound nearest a spot 100 units below the object, which is its
			// bottom. The mark is placed 0.1 above that point with a random yaw between 0 and 90
			// degrees.
			Vector3 closestColliderPoint = collider.ClosestPointOnBounds(transform.position - Vector3.up * 100);
			scorchMark.transform.position = closestColliderPoint + Vector3.up * 0.1f;
			
			Vector3 euler = Vector3.zero;
			euler.y = Random.Range(0f, 90f);
			scorchMark.transform.eulerAngles = euler;
		}
		
		return isDead;
	}
	
	IEnumerator HitMarker()
	{
		// Turns the name tag text white for 0.07 seconds, then restores its cached colour.
		nameTag.style.normal.textColor = Color.white;
		
		yield return new WaitForSeconds(0.07f);
		nameTag.style.normal.textColor = nameTag.cachedColor;
	}
	
	[RPC]
	void PlayNetworkDamageEffect(Vector3 fromDirection)
	{
		PlayDamageEffect(fromDirection);
	}
	
	private void PlayDamageEffect(Vector3 fromDirection)
	{
		damageEffect.transform.rotation = Quaternion.LookRotation(fromDirection, Vector3.up);
		
		// When the effect is not centred, it is raised by the collider's half height. It is also
		// pushed out along the horizontal part of fromDirection, scaled by
		// colliderRadiusHeuristic.
		if (!damageEffectCentered) {
			Vector3 directionOffset = fromDirection;
			directionOffset.y = 0;
			
			damageEffect.transform.position = transform.position + Vector3.up * damageEffectCenterYOffset + colliderRadiusHeuristic * directionOffset;
		}
		
		damageEffect.Emit();
	}
	
	void OnEnable() {
		if (regenerateHealth) {
			StartCoroutine(RegenerateHealth());
		}
	}
	
	/// <summary>
	/// Revives the player and sets health and armor to the multiplayer starting values, capped at
	/// their maximums. Health is then synced to every client.
	/// </summary>
	void OnPlayerRespawned()
	{
		isDead = false;
		HealthMod(PlayerSettingsManagerMP.Instance.startingHealth, false);
		ArmorMod(PlayerSettingsManagerMP.Instance.startingArmor, false);
		pv.RPC("SyncHealthOverNetwork", PhotonTargets.All, health);
	}
	
	void Update()
	{
		// Disabling here also ends the regeneration loop, which runs only while the component is
		// enabled.
		if (fullyRegenerated) {
			enabled = false;
		}
	}
	
	/// <summary>
	/// Once a second, if more than 3 seconds have passed since the last damage, health rises by
	/// healthRegenerateSpeed. After a one-frame wait, health is capped at maxHealth and
	/// fullyRegenerated is set. At speed 0.1, regaining 50 health takes about 500 ticks.
	/// </summary>
	IEnumerator RegenerateHealth()
	{
		if (healthRegenerateSpeed > 0) {
			while (enabled) {
				if (Time.time > (lastDamageTime + 3)) {
					health += healthRegenerateSpeed;
					
					if(OnHealthChanged != null) {
						OnHealthChanged(this, health);
					}
					
					yield return null;
					
					if (health >= maxHealth) {
						health = maxHealth;
						fullyRegenerated = true;
					}
				}
				
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
	
	public void HealFull() {
		health = maxHealth;
		if(OnHealthChanged != null) {
			OnHealthChanged(this, health);
		}
	}
	
	public void ArmorFull() {
		armor = maxArmor;
		if(OnArmorChanged != null) {
			OnArmorChanged(this, armor);
		}
	}
	
	/// <summary>
	/// Adds to or replaces health and caps it at maxHealth, with no lower bound, then raises
	/// OnHealthChanged. Health at or below zero here does not set isDead.
	/// </summary>
	public void HealthMod(float amount, bool isAdditive)
	{
		if (isAdditive) {
			health += amount;
		} else {
			health = amount;
		}
		if (health > maxHealth) {
			health = maxHealth;
		}
		if(OnHealthChanged != null) {
			OnHealthChanged(this, health);
		}
	}
	
	/// <summary>
	/// Follows the same pattern as HealthMod, for armor with an integer amount capped at maxArmor.
	/// </summary>
	public void ArmorMod(int amount, bool isAdditive)
	{
		if (isAdditive) {
			armor += amount;
		} else {
			armor = amount;
		}
		if (armor > maxArmor) {
			armor = maxArmor;
		}
		if(OnArmorChanged != null) {
			OnArmorChanged(this, armor);
		}
	}
	
	/// <summary>
	/// Follows the same pattern for ammo, but raises no event.
	/// </summary>
	public void AmmoMod(int amount, bool isAdditive)
	{
		if (isAdditive) {
			ammo += amount;
		} else {
			ammo = amount;
		}
		if (ammo > maxAmmo) {
			ammo = maxAmmo;
		}
	}
	
	public void PickupStim(float duration) {
		// When connected, the flag is set and the field shown directly, then the field is notified
		// by message. Offline, the IsInvincible setter also raises OnInvinsibleChanged. LostStim
		// runs after duration seconds.
		if(connected) {
			invincible = true;
			invincibleField.gameObject.SetActive(true);
			invincibleField.gameObject.SendMessage("OnStimKitPickedUp", SendMessageOptions.DontRequireReceiver);
		} else {
			IsInvincible = true;
		}
		
		Invoke("LostStim", duration);
	}
	
	void LostStim() {
		if(connected) {
			invincible = false;
			invincibleField.gameObject.SendMessage("OnStimKitExpired", SendMessageOptions.DontRequireReceiver);
		} else {
			IsInvincible = false;
		}
	}
	
	public bool IsAlive
	{
		get { return health > 0; }
	}
	
	public bool IsServicable
	{
		get { return armor > 0; }
	}
	
	public bool HasAmmo
	{
		// A maxAmmo of 0 counts as always having ammo.
		get { return maxAmmo == 0 || ammo > 0; }
	}
	
	public bool IsInvincible {
		get { return invincible; }
		set {
			invincible = value;
			// Needs invincibleField assigned, because the field is shown or hidden along with the
			// flag.
			invincibleField.gameObject.SetActive(value);
			
			if(OnInvinsibleChanged != null)
				OnInvinsibleChanged(this, value);
		}
	}
	
	[RPC]
	void SyncHealthOverNetwork(float actualHealth)
	{
		// Takes the owner's health value and fires dieSignals when it is at or below zero, without
		// setting isDead.
		health = actualHealth;
		if(health <= 0)
		{
			dieSignals.SendSignals(this);
		}
	}
	
	[RPC]
	void RegisterDeathWithShooter(int shooterID)
	{
		// The shooter's object receives OnKilledSelf when its id matches this view, and
		// OnKilledEnemy otherwise.
		if(pv.viewID.ID != shooterID)
			PhotonView.Find(shooterID).SendMessage("OnKilledEnemy", SendMessageOptions.DontRequireReceiver);
		else
			PhotonView.Find(shooterID).SendMessage("OnKilledSelf", SendMessageOptions.DontRequireReceiver);
	}
}
