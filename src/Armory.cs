/*
 * Manages the player's weapon slots: each slot is bound to the AutoFire, LaserScope and
 * LineRenderer found under its node, and only the selected slot's node is left active. Ammo lives
 * on the bound AutoFire components and is copied to and from virtual goods. Awake picks either
 * single-player setup, which restores ammo and the default weapon through Load and stores them
 * through Save, or networked setup, which resets ammo on respawn. AutoFire reports running dry by
 * SendMessage to OnOutOfAmmo, which moves to a loaded weapon and raises OnRanOutOfAmmo.
 */
using UnityEngine;
using VirtualGoodsFramework;

public class Armory : MonoBehaviour, IGetSaved {

	public delegate void ArmoryHandler( Armory armory, Weapon weapon );
	public static event ArmoryHandler OnWeaponSelected;

	public delegate void ArmoryHandlerBasic();
	public static event ArmoryHandlerBasic OnRanOutOfAmmo;


	/////////////////////////////////////
	[System.Serializable]
	public class Weapon
	{
		public delegate void WeaponHandler( Weapon weapon );
		/// <summary>
		/// Raised when CurrentAmmoAmount is set and when the bound AutoFire reports a shot; direct
		/// writes to autoFire.ammo in Awake, Load and AddAmmo do not raise it.
		/// </summary>
		public event WeaponHandler OnAutoFireWeaponAmmoChange;

		public string name = string.Empty;
		public bool infiniteAmmo = false;
		public Transform nodeOnPlayer;
		
		public int maxAmmoCount = 0; // 0 == infinite
		
		// Ammo
		public string ammoGoodId = string.Empty;
		[System.NonSerialized][HideInInspector] public VirtualGoodsFramework.VirtualGood good;
		
		[System.NonSerialized][HideInInspector] public AutoFire autoFire;
		[System.NonSerialized][HideInInspector] public LaserScope laserScope;
		[System.NonSerialized][HideInInspector] public LineRenderer laserScopeRenderer;
		
		
		/// <summary>
		/// Reads and writes go to the bound AutoFire's ammo, where -1 means infinite; with no
		/// AutoFire it reads 0 and ignores writes.
		/// </summary>
		public int CurrentAmmoAmount {
			get {
				if (autoFire != null)
					return autoFire.ammo;
				return 0;
			}
			set {
				if (autoFire != null)
				{
					autoFire.ammo = value;
					
					if (OnAutoFireWeaponAmmoChange != null)
						OnAutoFireWeaponAmmoChange( this );
				}
			}
		}
		
		public AutoFire AutoFire {
			get { return autoFire; }
			// Subscribing here is how per-shot decrements inside AutoFire reach
			// OnAutoFireWeaponAmmoChange.
			set {
				autoFire = value;
				if (autoFire != null)
					autoFire.OnAmmoChange += HandleAutoFireOnAmmoChange;
			}
		}
		
		void HandleAutoFireOnAmmoChange (AutoFire autoFire)
		{
			if (OnAutoFireWeaponAmmoChange != null)
				OnAutoFireWeaponAmmoChange( this );	
		}
		
		public int CurrentAmmoMax {
			get { return maxAmmoCount; }
		}
	}
	//////
	
	
	
	/////////////////////////////////////
	
	[SerializeField] public Weapon[] weapons;
	public bool hasLaserScope;
	public int defaultWeapon;
	
	/// <summary>
	/// Index into weapons; SelectWeapon is the only place that moves it outside a respawn.
	/// </summary>
	int currentWeapon;
	
	VirtualGoodsManager vgm;
	DataManager dm;

	PhotonView pv; //multiplayer

	public int CurrentWeaponIndex { get { return currentWeapon; } }
	public Weapon CurrentWeapon { get { return weapons[currentWeapon]; } }
	
	public float outOfAmmoWeaponSwitchDelay = 1;
	
	void Awake()
	{	
		dm = DataManager.instance;
		vgm = VirtualGoodsManager.instance;
		
		if(vgm != null && PhotonNetwork.connected == false)
		{
			GameSaveManager gsm = GameSaveManager.Instance;
			if (gsm != null)
				gsm.Add( this );
			
			VirtualGood laserScopeItem = vgm.FindGoodByName ("lasersight");
			if(laserScopeItem != null && laserScopeItem.quantity > 0)
				hasLaserScope = true;
			
			if( Debug.isDebugBuild ) // Just testing purposes ;)
				hasLaserScope = true;
			
			VirtualGood.OnVirtualGoodBought += HandleVirtualGoodOnVirtualGoodBought;	
		}
		else if(PhotonNetwork.connected == true && PhotonView.Get(this).isMine == true)
			hasLaserScope = true; //everyone gets lasers in Multi-Player since they are gray materialed and don't give any real advantage. 
		
		
		
		
		//////////////////////////////
		foreach( Weapon w in weapons )
		{
			// Only finite-ammo weapons with a good id get linked; for the rest, good stays null,
			// so Save and Load skip them.
			if(vgm != null && w.ammoGoodId.Length > 0 && w.infiniteAmmo == false)
				w.good = vgm.FindGoodByName( w.ammoGoodId );
			
			w.AutoFire = w.nodeOnPlayer.GetComponentInChildren<AutoFire>();
			if (w.autoFire != null) {
				if (w.infiniteAmmo) {
					w.autoFire.ammo = -1;
				}
				// AutoFire sends OnOutOfAmmo to this GameObject when ammo reaches zero.
				w.autoFire.autoFireListener = gameObject;
			}
			w.laserScope = w.nodeOnPlayer.GetComponentInChildren<LaserScope>();
			w.laserScopeRenderer = w.nodeOnPlayer.GetComponentInChildren<LineRenderer>();
			// All nodes start hidden; SelectWeapon activates exactly the chosen one.
			w.nodeOnPlayer.gameObject.SetActive(false);
		}
		
		
		if(PhotonNetwork.connected == true)
		{
			pv = PhotonView.Get(this);
			OnPlayerRespawned ();
		}
		else
		{
			// Load has to follow the binding loop, because it reads w.good and writes into the
			// bound autoFire.ammo.
			Load();
			SelectWeapon(defaultWeapon, false);
		}
	}
	
	void OnPlayerRespawned () //multiplayer
	{	
		foreach( Weapon w in weapons )
		{
			w.nodeOnPlayer.transform.gameObject.SetActive(false);
			
			// On respawn, every weapon except the one named "pistol" is emptied, and then the
			// starting weapon gets the starting ammo load.
			if(w.name != "pistol")
				w.CurrentAmmoAmount = 0;
		}

		currentWeapon = (int)PlayerSettingsManagerMP.Instance.startingWeapon;
		weapons[ currentWeapon ].CurrentAmmoAmount = PlayerSettingsManagerMP.Instance.startingAmmoLoad;
		
		SelectWeapon(currentWeapon, false);
	}

	void OnDestroy()
	{
		// Unsubscribes from the static purchase event so a destroyed Armory is no longer called.
		VirtualGood.OnVirtualGoodBought -= HandleVirtualGoodOnVirtualGoodBought;		
	}
	
	public void Save()
	{
		if (vgm == null || PhotonNetwork.connected) return;
		
		foreach( Weapon w in weapons )
		{
			// Pushes live ammo back into the goods before saving locally, and stores the current
			// slot as the next default.
			if (w.good != null)
				w.good.quantity = w.CurrentAmmoAmount;
		}
		
		vgm.SaveToLocal();
		dm.SetInt("defaultWeapon", currentWeapon);
	}
	
	public void Load()
	{
		if (vgm == null || PhotonNetwork.connected) return;
		
		defaultWeapon = dm.GetInt("defaultWeapon", defaultWeapon);
		foreach( Weapon w in weapons )
		{
			if (w.good != null)
			{
				// Writes the saved quantity straight to the AutoFire, so no ammo-change event
				// fires here.
				w.autoFire.ammo = w.good.quantity;
			}
		}
	}
	
	void HandleVirtualGoodOnVirtualGoodBought( VirtualGood virtualGood, int quantity  )
	{
		// Find weapon ammo..
		foreach( Weapon w in weapons )
		{
			// Only the first weapon whose ammoGoodId matches the bought good receives the
			// quantity.
			if (w.ammoGoodId == virtualGood.id)
			{
				w.CurrentAmmoAmount += quantity;
				break;
			}
		}
	}
	
	void OnPlayerDied()
	{
		if (weapons[currentWeapon].AutoFire != null)
			weapons[currentWeapon].AutoFire.OnStopFire();
	}
	
	public void SelectWeapon( int index, bool selectUp )
	{
		int ammoAmount = weapons[index].CurrentAmmoAmount;
		
		// Starting at index, steps past weapons holding 0 ammo in the chosen direction; -1
		// (infinite) and positive counts stop the search. Stepping down wraps: with 4 weapons,
		// index 0 becomes (0+4-1)%4 = 3.
		while( ammoAmount == 0 && ammoAmount != -1 )
		{
			if (selectUp)
				index = ( index + 1 ) % weapons.Length;
			else
				index = ( index + weapons.Length - 1 ) % weapons.Length;
			ammoAmount = weapons[index].CurrentAmmoAmount;
		}
		
		// The old node is hidden before currentWeapon changes, because it is looked up through
		// that index.
		weapons[ currentWeapon ].nodeOnPlayer.gameObject.SetActive( false );
		currentWeapon = index;
		weapons[ currentWeapon ].nodeOnPlayer.gameObject.SetActive( true );
		
		// The scope, its line and its pointer renderer are all switched by hasLaserScope on every
		// selection.
		weapons[currentWeapon].laserScope.enabled = hasLaserScope;
		weapons[currentWeapon].laserScopeRenderer.enabled = hasLaserScope;
		weapons[currentWeapon].laserScope.pointer.renderer.enabled = hasLaserScope;

		// In networked play, only the owning instance raises the event and sends the message.
		if(PhotonNetwork.connected == true)
		{
			if(pv.isMine == true)
			{
				if (OnWeaponSelected != null)
					OnWeaponSelected( this, CurrentWeapon );
				
				SendMessage( "OnWeaponSelected", currentWeapon,  SendMessageOptions.DontRequireReceiver  );
			}
		}
		else
		{
			if (OnWeaponSelected != null)
				OnWeaponSelected( this, CurrentWeapon );
		}
		
	}
		
	public void SelectNextWeapon()
	{
        if (Debug.isDebugBuild)
            Debug.Log("SelectNextWeapon()");
		// Passing selectUp means empty weapons are skipped upward from the next slot.
		SelectWeapon( (currentWeapon + 1) % weapons.Length, true );
	}
	
	void OnOutOfAmmo()
	{
		// The search starts one slot below the current weapon and moves down, skipping counts of 0
		// or less except -1.
		int index = ( currentWeapon + weapons.Length - 1 ) % weapons.Length;
		int ammoAmount = weapons[index].CurrentAmmoAmount;
		
		while( ammoAmount <= 0 && ammoAmount != -1 )
		{
			index = ( index + weapons.Length - 1 ) % weapons.Length;
			ammoAmount = weapons[index].CurrentAmmoAmount;
		}
		
		SelectWeapon( index, false );
		
		
		if (OnRanOutOfAmmo != null)
			OnRanOutOfAmmo();
	}
	
	public bool AddAmmo( string weaponName, int quantity )
	{
		// findInd counts the weapons passed. When nothing matches it ends at weapons.Length, so no
		// selection happens.
		int findInd = 0;
		bool foundIt = false;
		foreach( Weapon w in weapons )
		{
			
			if(PhotonNetwork.connected == true)
			{
				if(w.name == weaponName)
				{
					// In networked play, a named weapon already at its cap is passed over, and any
					// addition is clamped to maxAmmoCount.
					if(w.CurrentAmmoAmount < w.maxAmmoCount || w.maxAmmoCount == 0 || w.infiniteAmmo == true)
					{
						if(w.autoFire.ammo != -1)
							w.autoFire.ammo += quantity;
						if(w.maxAmmoCount != 0 && w.autoFire.ammo > w.maxAmmoCount)
							w.autoFire.ammo = w.maxAmmoCount;
						foundIt = true;
						break;
					}
				}
			}
			else
			{
				if (w.name == weaponName)
				{
					// In single player, ammo is added without a cap.
					if (w.autoFire.ammo != -1)
						w.autoFire.ammo += quantity;
					foundIt = true;
					break;
				}
			}
			
			findInd += 1;
		}

		// Switches to the weapon that just received ammo.
		if (findInd < weapons.Length)
			SelectWeapon(findInd, false);
		
		return foundIt;
	}
}
