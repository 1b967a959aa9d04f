/*
 * Fires a projectile bullet that carries the per-shot damage (damagePerSecond / frequency) and
 * forcePerSecond unscaled; Fire always reports success.
 */
using UnityEngine;

public class AutoFireProjectile : AutoFire
{
	public float fireDelay;
	public float maxDistance = 100.0f;
	
	protected override bool Fire()
	{
		if (fireDelay > 0) {
			// With a delay, the spawn happens later through Invoke, but ammo is spent now.
			Invoke("_Fire", fireDelay);
		} else {
			_Fire();
		}
		return true;
	}
	
	void _Fire()
	{
		
		GameObject go = Spawner.Spawn(bulletPrefab, spawnPoint.position, spawnPoint.rotation);
		if (go != null) {
			RealBullet bullet = go.GetComponent<RealBullet>();
			bullet.weaponType = weaponType;
			bullet.damage = damagePerSecond / frequency;
			bullet.hitSoundVolume = hitSoundVolume;
			bullet.hitForce = forcePerSecond;
			bullet.dist = maxDistance;
		}
	}
}
