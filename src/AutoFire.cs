/*
 * Base for player weapons. It runs a fixed-rate fire loop in Update while firing is set and calls
 * the subclass's Fire for each shot. It consumes ammo only when Fire reports success, and it turns
 * the muzzle flash, audio and network firing state on and off through OnStartFire and OnStopFire.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class AutoFire : MonoBehaviour
{
	public int playerPhotonViewID { get; set; } //multiplayer
	
	public delegate void AutoFireHandler(AutoFire autoFire);
	public event AutoFireHandler OnAmmoChange;

	public WeaponType weaponType;
	public GameObject bulletPrefab;
	public Transform spawnPoint;
	public bool firing;
	public GameObject muzzleFlashFront;
	
	/// <summary>
	/// A value of -1 means infinite, and Update never decrements it; 0 blocks OnStartFire.
	/// </summary>
	[System.NonSerialized][HideInInspector] public int ammo;
	public bool infiniteAmmo = false;
	[System.NonSerialized][HideInInspector] public GameObject autoFireListener;
	public GameObject player;
	
	protected PhotonView pv; //Multiplayer

	public float frequency = 10;
	public float damagePerSecond = 20;
	public float forcePerSecond = 20;
	public float hitSoundVolume = 0.5f;
	
	public bool loopEffects = true;

	protected float lastFireTime = -1;


	protected virtual void Awake()
	{	
		muzzleFlashFront.SetActive( false );
		
		if (spawnPoint == null) spawnPoint = transform;
		if (infiniteAmmo)
			ammo = -1;
	}
	
	void OnEnable () //multiplayer
	{
		pv = PhotonView.Get(this);
		muzzleFlashFront.SetActive( false );
	}
	
	void OnDisable () //multiplayer
	{
		firing = false;
	}

	protected IEnumerator DeactivateMuzzle(float delay)
	{
		yield return new WaitForSeconds(delay);
		muzzleFlashFront.SetActive( false );
	}

	public void OnStartFire()
	{
		// Ignores the call when the weapon is hidden, already firing or holding 0 ammo; -1 still
		// fires.
		if (!gameObject.activeSelf || firing || ammo == 0)
			return;
		firing = true;

		if(PhotonNetwork.connected) pv.RPC("SyncFiringOverNetwork", PhotonTargets.Others, firing);//multiplayer

		if (loopEffects)
			muzzleFlashFront.SetActive( firing );
		
		if (audio && audio.loop)
			audio.Play();
	}

	public void OnStopFire()
	{
		if (firing)
		{
			firing = false;
			
			if(PhotonNetwork.connected) pv.RPC("SyncFiringOverNetwork", PhotonTargets.Others, firing);//multiplayer

			muzzleFlashFront.SetActive( firing );
			
			if (audio && loopEffects)
				audio.Stop();
		}
	}

	protected virtual void Update()
	{
		// Shots are spaced 1/frequency seconds apart; with frequency 10, at most one shot runs
		// every 0.1 s.
		if (firing && Time.time > lastFireTime + 1.0f / frequency)
		{
			lastFireTime = Time.time;
		

			// Ammo drops only when Fire returns true and the count is positive, so a miss or
			// infinite ammo costs nothing.
			if (Fire() && ammo > 0)
			{
				ammo -= 1;
				if (OnAmmoChange != null)
					OnAmmoChange( this );
				// When ammo runs out, firing stops before the listener is told, so the Armory's
				// switch happens with the loop already idle.
				if (!infiniteAmmo && ammo == 0 && autoFireListener != null)
				{
					OnStopFire();
					autoFireListener.SendMessage( "OnOutOfAmmo", SendMessageOptions.DontRequireReceiver );
				}
			}
			
			if (!loopEffects && gameObject.activeSelf)
			{
				if (audio && !audio.loop) // OnStopFire won't turn it off when it plays once per fire
					audio.Play();
				
				muzzleFlashFront.SetActive( true );
				
				if (gameObject.activeSelf) StartCoroutine( DeactivateMuzzle( 0.1f ) ); // old hack
			}
			
			if (player != null)
				player.SendMessage("HideScanner", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected abstract bool Fire();
}
