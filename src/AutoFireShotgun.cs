/*
 * Shotgun weapon: each shot spawns five spread pellets for show, then resolves hits in tiers. The
 * tiers are a close sphere cast, then a close overlap sphere, then three mid-range casts, and,
 * only if those find nothing, five long-range casts. Each farther tier divides the damage more,
 * and pellet distances are trimmed to the hits. Fire returns false when nothing is hit, so
 * AutoFire spends no ammo on a miss.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoFireShotgun : AutoFire
{
	public Transform[] fireDirectionRefs;	
	public GameObject sparksPrefab;
	
	public float coneAngle = 1.5f;
	public int shotgunSparksInsanity = 100;



	private Transform me;
	/// <summary>
	/// Reused each shot; hits is cleared and bullets is overwritten at the start of Fire.
	/// </summary>
	private List<RaycastHit> hits = new List<RaycastHit>(5);
	private SimpleBullet[] bullets = new SimpleBullet[5];

	/// <summary>
	/// Cast distances for the close, mid and long tiers, paired with radii by index.
	/// </summary>
	float[] ranges = {1, 10, 25};
	static float[] radii = {0.1f, 0.5f, 0.75f};

	protected override void Awake()
	{
		base.Awake();
		me = transform;
		// Networked play shrinks the mid and long reach to 7 and 15.
		if(PhotonNetwork.connected) //multiplayer shotgun has to hit at closer range
			ranges = new float[] { 1, 7, 15 };
	}
	
	protected override bool Fire()
	{
		hits.Clear();
		GameObject b;
		Quaternion spread;
		
		
		{
			// Pellets fan out at 0, -15, 15, -30 and 30 degrees of yaw, each with extra random
			// spread; 1000 is their distance unless a hit trims it.
			spread = Quaternion.Euler( Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0 );
			b = Spawner.Spawn(bulletPrefab, spawnPoint.position, spawnPoint.rotation * spread );
			bullets[0] = b.GetComponent<SimpleBullet>();
			bullets[0].dist = 1000;
		}
		{
			spread = Quaternion.Euler( Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0 );
			b = Spawner.Spawn(bulletPrefab, spawnPoint.position, Quaternion.Euler( spawnPoint.eulerAngles + new Vector3( 0, -15, 0 ) ) * spread );
			bullets[1] = b.GetComponent<SimpleBullet>();
			bullets[1].dist = 1000;
		}
		{
			spread = Quaternion.Euler( Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0 );
			b = Spawner.Spawn(bulletPrefab, spawnPoint.position, Quaternion.Euler( spawnPoint.eulerAngles + new Vector3( 0, 15, 0 ) ) * spread );
			bullets[2] = b.GetComponent<SimpleBullet>();
			bullets[2].dist = 1000;
		}
		{
			spread = Quaternion.Euler( Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0 );
			b = Spawner.Spawn(bulletPrefab, spawnPoint.position, Quaternion.Euler( spawnPoint.eulerAngles + new Vector3( 0, -30, 0 ) ) * spread );
			bullets[3] = b.GetComponent<SimpleBullet>();
			bullets[3].dist = 1000;
		}
		{
			spread = Quaternion.Euler( Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0 );
			b = Spawner.Spawn(bulletPrefab, spawnPoint.position, Quaternion.Euler( spawnPoint.eulerAngles + new Vector3( 0, 30, 0 ) ) * spread );
			bullets[4] = b.GetComponent<SimpleBullet>();
			bullets[4].dist = 1000;
		}
		

		if (sparksPrefab)
			sparksPrefab.particleEmitter.Emit( shotgunSparksInsanity );
		
		
		
		RaycastHit hit;
		// Damage per hit is damagePerSecond / frequency / div. With 20 and 10, a close cast hit
		// gives 2 (div 1), the overlap gives 4 (div 0.5), mid gives about 0.67 (div 3) and long
		// gives 0.4 (div 5).
		float div = 1;
		
		// Close-range
		Physics.SphereCast(me.position, radii[0], me.forward, out hit, ranges[0]);
		// A direct close hit on an Enemy skips the overlap and mid tiers and is damaged below with
		// div 1.
		if (hit.transform && hit.transform.tag == "Enemy")
			hits.Add( hit );
		else
		{
			// With no direct hit, every Enemy within ranges[0] is damaged at double rate right
			// here.
			Collider[] targetsInRange = Physics.OverlapSphere(me.position, ranges[0]);
			bool targetWasInRange = false;
			for (int i=0;i<targetsInRange.Length;i++)
			{
				if (targetsInRange[i].tag == "Enemy")
				{
					targetWasInRange = true;
					div = 0.5f;
					
					float dmg = damagePerSecond/frequency/div;
					Stats stats = targetsInRange[i].transform.GetComponent<Stats>();// Adapted for Multiplayer
					if (stats != null  && stats.invincible == false)
					{
						if(PhotonNetwork.connected == true)
						{
							if(gameObject.tag == "Player")
								stats.OnNetworkDamage( dmg, spawnPoint.forward, weaponType, playerPhotonViewID, PhotonView.Get(stats).viewID.ID);
							// otherwise we are dealing with weird multiplayer weapons from the map that don't have proper owners. 
						}
						else
							stats.OnDamage( dmg, spawnPoint.forward, weaponType );
					}
					
					if (forcePerSecond > 0 && targetsInRange[i].rigidbody)
					{
						Vector3 force = transform.forward * (forcePerSecond / frequency);
						targetsInRange[i].rigidbody.AddForceAtPosition( force, targetsInRange[i].transform.position, ForceMode.Impulse );
					}
					
					AudioClip clip = MaterialImpactManager.GetBulletHitSound( targetsInRange[i].collider.sharedMaterial );
					if (clip != null)
						AudioSource.PlayClipAtPoint( clip, targetsInRange[i].transform.position, hitSoundVolume );
				}
			}
			// Any enemy hit by the overlap ends the shot, so the farther tiers never run.
			if (targetWasInRange)
				return true;
		
		
			// Mid-range
			div = 3;
			// The mid tier checks the centre and two side directions and counts only Enemy-tagged
			// hits.
			Physics.SphereCast(me.position, radii[1], me.forward, out hit, ranges[1]);
			if (hit.transform && hit.transform.tag == "Enemy")
			{
				bullets[0].dist = hit.distance;
				hits.Add( hit );
			}
			Physics.SphereCast(me.position, radii[1], fireDirectionRefs[0].forward, out hit, ranges[1]);
			if (hit.transform && hit.transform.tag == "Enemy")
			{
				bullets[1].dist = hit.distance;
				hits.Add( hit );
			}
			Physics.SphereCast(me.position, radii[1], fireDirectionRefs[1].forward, out hit, ranges[1]);
			if (hit.transform && hit.transform.tag == "Enemy")
			{
				bullets[2].dist = hit.distance;
				hits.Add( hit );
			}
			
			
			
			// Long-range
			if (hits.Count == 0) {
				// The long tier accepts any collider. Only Enemy-tagged ones take damage below,
				// but every hit still plays an impact sound.
				div = 5;
				Physics.SphereCast(me.position, radii[2], me.forward, out hit, ranges[2]);
				if (hit.transform) {
					bullets[0].dist = hit.distance;
					hits.Add( hit );
				}
				Physics.SphereCast(me.position, radii[2], fireDirectionRefs[0].forward, out hit, ranges[2]);
				if (hit.transform) {
					bullets[1].dist = hit.distance;
					hits.Add( hit );
				}
				Physics.SphereCast(me.position, radii[2], fireDirectionRefs[1].forward, out hit, ranges[2]);
				if (hit.transform) {
					bullets[2].dist = hit.distance;
					hits.Add( hit );
				}
				Physics.SphereCast(me.position, radii[2], fireDirectionRefs[2].forward, out hit, ranges[2]);
				if (hit.transform) {
					bullets[3].dist = hit.distance;
					hits.Add( hit );
				}
				Physics.SphereCast(me.position, radii[2], fireDirectionRefs[3].forward, out hit, ranges[2]);
				if (hit.transform) {
					bullets[4].dist = hit.distance;
					hits.Add( hit );
				}
			}
		}
		
		// One div applies to all collected hits: the tier that last set it.
		int count = hits.Count;
		if (count > 0)
		{
			float dmg = damagePerSecond/frequency/div;
			foreach( RaycastHit h in hits )
			{
				if (h.collider.tag == "Enemy")
				{
					Stats stats = h.transform.GetComponent<Stats>();//multiplayer code
					if (stats != null  && stats.invincible == false)
					{
						if(PhotonNetwork.connected == true)
						{
							stats.OnNetworkDamage( dmg, spawnPoint.forward, weaponType, playerPhotonViewID, PhotonView.Get(stats).viewID.ID); ///Multiplayer
						}
						else
							stats.OnDamage( dmg, spawnPoint.forward, weaponType );
					}
					if (forcePerSecond > 0 && h.rigidbody)
					{
						Vector3 force = transform.forward * (forcePerSecond / frequency);
						h.rigidbody.AddForceAtPosition( force, h.point, ForceMode.Impulse );
					}
				}

				AudioClip clip = MaterialImpactManager.GetBulletHitSound( h.collider.sharedMaterial );
				if (clip != null)
					AudioSource.PlayClipAtPoint( clip, h.point, hitSoundVolume );
			}
			return true;
		}
		// Returning false means no hit, so AutoFire keeps the ammo.
		return false;
	}
		
	[RPC]
	void SyncFiringOverNetwork( bool isFiring ) //Multiplayer
	{
		if (pv == null)
			pv = PhotonView.Get(this);
		
		// Only remote copies mirror the firing flag and flash; the owner already set them locally.
		if(!pv.isMine)
		{
			firing = isFiring;
			muzzleFlashFront.SetActive( isFiring );
		}
	}
}
