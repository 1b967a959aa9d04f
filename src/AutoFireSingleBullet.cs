using UnityEngine;

public class AutoFireSingleBullet : AutoFire
{
    PerFrameCast raycast;
    public float coneAngle = 1.5f;

	protected override void Awake () 
	{
		base.Awake();
        raycast = GetComponent<PerFrameCast>();
		pv = PhotonView.Get(this);
	}
	
    protected override bool Fire()
    {
        // Random pitch and yaw within ±coneAngle degrees; for example, 1.5 gives up to 1.5° each
        // way. This spread affects only the visual bullet, while damage comes from the raycast.
        Quaternion newRot = Quaternion.Euler(Random.Range(-coneAngle, coneAngle), Random.Range(-coneAngle, coneAngle), 0f);
        GameObject cloneBullet = Spawner.Spawn(bulletPrefab, spawnPoint.position, spawnPoint.rotation * newRot);
        SimpleBullet simpleBullet = cloneBullet.GetComponent<SimpleBullet>();
        // The hit is read from PerFrameCast, which the Awake method fetched from this object.
        RaycastHit hit = raycast.GetHitInfo();
		
		if (hit.transform)
        {
			if (hit.collider.tag == "Enemy" || hit.collider.tag == "Player")
			{
				Stats targetStats = hit.transform.GetComponent<Stats>();
				if (targetStats && ! targetStats.invincible)
				{
					// Damage per shot is damagePerSecond / frequency; for example, 30 at 10 shots
					// per second gives 3.
					var damage = damagePerSecond / frequency;
                    if ( PhotonNetwork.connected )
                    {
						// When connected, only the owning view sends damage, so each shot is
						// counted once across clients.
						if(pv.isMine)
						{
							targetStats.OnNetworkDamage( damage, spawnPoint.forward, weaponType, playerPhotonViewID, PhotonView.Get(targetStats).viewID.ID);
						}
                    }
                    else
                    {
						targetStats.OnDamage(damage, spawnPoint.forward, weaponType);
                    }
				}
				
				if (forcePerSecond > 0 && hit.rigidbody) 
				{
					var force = transform.forward * (forcePerSecond / frequency);
					hit.rigidbody.AddForceAtPosition( force, hit.point, ForceMode.Impulse );
				}
				
                // The bullet travels only as far as the hit distance.
                simpleBullet.dist = hit.distance;
			}
			else // scan for damage across area
			{
				// The area check is a 1-unit sphere around the weapon itself, using the raycast's
				// layer mask. The first non-invincible tagged target is damaged and the loop stops
				// there.
				Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, 1f, raycast.LayerMask);
				
				foreach (Collider collider in hitColliders)
				{
					if (collider.tag == "Enemy" || collider.tag == "Player")
					{
						Stats targetStats = collider.transform.GetComponent<Stats>();
						if (targetStats && ! targetStats.invincible)
						{
							var damage = damagePerSecond / frequency;
                            if (PhotonNetwork.connected)
                            {
								if(pv.isMine)
								{
									targetStats.OnNetworkDamage( damage, spawnPoint.forward, weaponType, playerPhotonViewID, PhotonView.Get(targetStats).viewID.ID);
								}
                            }
                            else
                            {
								targetStats.OnDamage(damage, spawnPoint.forward, weaponType);
                            }
                            simpleBullet.dist = 0f;
							break;
						}
					}
				}	
			}
			
			// The impact sound is chosen by the hit collider's physic material and plays even when
			// no damage was dealt.
			AudioClip clip = MaterialImpactManager.GetBulletHitSound(hit.collider.sharedMaterial);
			if (clip != null)
			{
				AudioSource.PlayClipAtPoint(clip, hit.point, hitSoundVolume);
			}
			
			return true;
        }
        else
        {
            // On a miss, the bullet travels 1000 units and Fire returns false.
            simpleBullet.dist = 1000f;
			return false;
        }
    }

    /// <summary>
    /// Applied only on copies this client doesn't own: it mirrors the firing state, the muzzle
    /// flash, and any looping audio.
    /// </summary>
    [RPC]
	void SyncFiringOverNetwork (bool isFiring)
	{
		if (!pv.isMine)
		{
			firing = isFiring;
			muzzleFlashFront.SetActive (isFiring);

			if (audio && loopEffects)
			{
				if (isFiring)
				{
					audio.Play ();
				}
				else
				{
					audio.Stop ();
				}
			}
		}
	}	
}
