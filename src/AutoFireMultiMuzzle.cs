/*
 * Fires from several muzzles at a fixed rate, showing a spread bullet from a random or rotating
 * spawn point. Hits are resolved by a per-frame raycast rather than by the bullet, which applies
 * damage, impulse and impact sound. It keeps no ammo count.
 */
using UnityEngine;

[RequireComponent( typeof( PerFrameRaycast ) )]
public class AutoFireMultiMuzzle : MonoBehaviour
{
	public WeaponType weaponType;
	public GameObject bulletPrefab;
	public Transform[] spawnPoints;
	public bool firing;
	public GameObject[] muzzleFlashFront;

	[HideInInspector] public bool playerUpMyAss = false;
	
	int currentSpawnPoint = 0;
	public bool randomSpawn = true;

	public float frequency = 10;
	public float coneAngle = 1.5f;
	public float damagePerSecond = 20;
	public float forcePerSecond = 20;
	public float hitSoundVolume = 0.5f;

	float lastFireTime = -1;
	
	PerFrameCast raycast;

	void Awake()
	{	
		foreach( GameObject muzzleFlash in muzzleFlashFront )
			muzzleFlash.SetActive( false );
		// The rotating order starts at a random muzzle.
		currentSpawnPoint = Random.Range( 0, spawnPoints.Length );
		
		raycast = GetComponent<PerFrameCast>();
	}
	
	void Update()
	{
		if (firing && Time.time > lastFireTime + 1.0f / frequency)
		{
			// Random yaw and pitch of up to plus or minus coneAngle degrees apply only to the
			// visible bullet.
			Quaternion spread = Quaternion.Euler( Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0 );
			Transform spawnPoint;
			if (randomSpawn)
			{
				spawnPoint = spawnPoints[ Random.Range( 0, spawnPoints.Length ) ];	
			}
			else
			{
				// Round-robin: with 3 spawn points, the order runs 0, 1, 2, 0.
				spawnPoint = spawnPoints[ currentSpawnPoint++ ];
				if (currentSpawnPoint == spawnPoints.Length)
					currentSpawnPoint = 0;
			}
			GameObject b = Spawner.Spawn(bulletPrefab, spawnPoint.position, spawnPoint.rotation * spread);
			SimpleBullet bullet = b.GetComponent<SimpleBullet>();
			
			lastFireTime = Time.time;
			// When set, the bullet gets zero distance, and no damage, force or sound is applied
			// for this shot.
			if (playerUpMyAss) {
				bullet.dist = 0;
			} else {
				RaycastHit info = raycast.GetHitInfo();
				
				if( info.transform )
				{
					// workin' it!
					Stats stats = info.transform.GetComponent<Stats>();
					if (stats)
						stats.OnDamage( damagePerSecond / frequency, -spawnPoint.forward, weaponType );
					
					if (info.rigidbody)
					{
						Vector3 force = transform.forward * (forcePerSecond / frequency);
						info.rigidbody.AddForceAtPosition( force, info.point, ForceMode.Impulse );
					}
					
					AudioClip clip = MaterialImpactManager.GetBulletHitSound( info.collider.sharedMaterial );
					AudioSource.PlayClipAtPoint( clip, info.point, hitSoundVolume );
					
					// The bullet's travel is cut to the hit distance, or 1000 on a miss.
					bullet.dist = info.distance;
				}
				else
				{
					// too little, too late, no doo doos doo!
					bullet.dist = 1000;
				}
			}
		}
	}
	
	public void OnStartFire()
	{
		firing = true;
		foreach( GameObject muzzleFlash in muzzleFlashFront )
			muzzleFlash.SetActive( true );
			
		if (audio)
			audio.Play();
	}

	public void OnStopFire()
	{
		firing = false;
		foreach( GameObject muzzleFlash in muzzleFlashFront )
			muzzleFlash.SetActive( false );
				
		if (audio)
			audio.Stop();
	}
}
