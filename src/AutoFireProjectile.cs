using UnityEngine;

public class AutoFireProjectile : AutoFire
{
	public float fireDelay;
	public float maxDistance = 100.0f;
	
	protected override bool Fire()
	{
		if (fireDelay > 0) {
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
			RealBullet bullet_left = go.GetComponent<RealBullet>();
			bullet_left.weaponType = weaponType;
			bullet_left.damage = damagePerSecond / frequency;
			bullet_left.hitSoundVolume = hitSoundVolume;
			bullet_left.hitForce = forcePerSecond;
			bullet_left.dist = maxDistance;
		}
	}
}
