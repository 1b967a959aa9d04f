/*
 * Networked projectile weapon built on AutoFire. Fire calls _Fire after an optional fireDelay, and
 * only the owning client instantiates the bullet over Photon with its player view id as
 * instantiation data. Remote copies only mirror the firing state and muzzle flash.
 */
using UnityEngine;

public class AutoFireProjectileMP : AutoFire
{
	public float fireDelay;
	public float maxDistance = 100;

	/// <summary>
	/// One-element array reused for every Instantiate call.
	/// </summary>
	private object[] pvData = new object[1];

	void Start() {
		pvData[0] = playerPhotonViewID;
		pv = PhotonView.Get(this);
	}
	
	protected override bool Fire() {
		if(fireDelay > 0) {
			Invoke("_Fire", fireDelay);
		}
		else {
			_Fire();
		}
		
		return true;
	}
	
	void _Fire()
	{
		GameObject bullet = null;
		if(pv.isMine)
			bullet = PhotonNetwork.Instantiate(bulletPrefab.name, spawnPoint.position, spawnPoint.rotation, 0, pvData);
		
		if(bullet != null) {
			RealBullet bulletScript = bullet.GetComponent(typeof(RealBullet)) as RealBullet;
			bulletScript.weaponType = weaponType;
			// The per-shot damage spreads damagePerSecond over the shots; 30 per second at a
			// frequency of 10 gives 3 per bullet.
			bulletScript.damage = damagePerSecond / frequency;
			bulletScript.hitSoundVolume = hitSoundVolume;
			bulletScript.hitForce = forcePerSecond;
			bulletScript.dist = maxDistance;
		}
	}
	
	void OnDisable() {
		firing = false;
		muzzleFlashFront.SetActive(false);
	}
	
	[RPC]
	void SyncFiringOverNetwork(bool isFiring) {
		if(!pv.isMine) {
			firing = isFiring;
			muzzleFlashFront.SetActive(isFiring);
		}
	}
}
