/*
 * Drives a thrown grenade that detonates on its first impact with an object tagged tagToHit, or
 * when its fuse (lifeTime) runs out. Only the owning client, or any client when offline, decides
 * to explode and apply damage. Other clients move it toward the owner's streamed position and only
 * run PlayEffects through the RPC. Explode damages every Stats component found inside
 * explosionRadius, scaled by damageCurve, and then PlayEffects destroys the grenade.
 */
using UnityEngine;

public class GrenadeBullet : RealBullet 
{
	public float explosionRadius = 20f;
	public LayerMask damageLayers;
	public UnityEngine.AnimationCurve damageCurve;
	public float launchForceMagnitude = 5.0f;
	public AudioClip hitClip;
	public string tagToHit = "Enemy";
	public GameObject explodeEffect;
	public bool shakeCamera = true;
	public bool ignoreCameraDistanceForShake = false;

	/// <summary>
	/// Set true once the grenade touches anything that is not the target first; after that, hitting
	/// the target no longer explodes it, so only the fuse in Update can.
	/// </summary>
	private bool maskCollideExplode;
	private float MPDamageModifier;
	private bool detonated;	// flag to ensure only one callback for damage
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		maskCollideExplode = false;
		
		// A single impulse along the facing direction on each enable launches the grenade; the
		// mass of the rigidbody decides the resulting speed.
		rigidbody.AddForce(this.tr.forward * launchForceMagnitude, ForceMode.Impulse);
	}
	
	protected override void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
	{
		if( stream.isWriting )
		{
			stream.SendNext( this.transform.position );
			stream.SendNext( this.transform.rotation );
		}
		else
		{
			// Only stored here; Update eases the remote copy toward these values.
			correctBulletPosition = (Vector3)stream.ReceiveNext();
			correctBulletRotation = (Quaternion)stream.ReceiveNext();
		}
	}

	protected override void Update()
	{
		// If the fuse is spent and still not detonated for some reason, detonate here
		if( Time.time > spawnTime + lifeTime && detonated == false )
		{
			// Authority check: the owner explodes and tells the others to play effects, while
			// offline play explodes locally and remote copies do nothing.
			if( connected && pv.isMine )
			{
				Explode( null );
				pv.RPC( "PlayEffects", PhotonTargets.Others );
			}
			else if( connected == false )
			{
				Explode( null );
			}
		}
		
		if( pv != null && pv.isMine == false )
		{
			// With a factor of deltaTime*5, a frame at 60 fps (about 0.083) closes roughly 8% of
			// the remaining gap.
			transform.position = Vector3.Lerp( transform.position, correctBulletPosition, Time.deltaTime * 5 );
			transform.rotation = Quaternion.Lerp( transform.rotation, correctBulletRotation, Time.deltaTime * 5 );
		}
	}
	
	private void OnCollisionEnter( Collision collision )
	{
		if( ( connected && pv.isMine ) || connected == false )
		{
			// Assumes the collision reports at least one contact point.
			PlayAudio( collision.contacts[0].point );
		
			// if we hit someone with the target tag, detonate
			if( maskCollideExplode == false && collision.transform.tag == tagToHit )
			{
				Explode( collision.collider );
				
				if( connected && pv.isMine )
				{
					pv.RPC( "PlayEffects", PhotonTargets.Others );
				}
			}
			// save this for next time
			else
			{
				maskCollideExplode = true;
			}
		}
	}
	
	private void Explode( Collider mustHit )
	{
		detonated = true;
		
		// get the number of objects to hurt from the explosion
		Collider[] hitColliders = Physics.OverlapSphere( transform.position, explosionRadius, damageLayers );
		
		foreach( Collider hitCollider in hitColliders )
		{
			// Because && binds tighter than ||, the collider that was hit directly always takes
			// damage; any other collider needs a clear line that hits nothing outside
			// damageLayers.
			if( mustHit != null && hitCollider == mustHit || Physics.Linecast( this.transform.position, hitCollider.transform.position, ~damageLayers ) == false )
			{
				// find first instance of Stats
				Stats stats = hitCollider.GetComponentInChildren<Stats>();

				if( stats ) 
				{
					if( connected )
					{
						// Example: damage 100 with a curve value of 0.8 gives 80, or 40 when this
						// client owns the damaged object.
						MPDamageModifier = PhotonView.Get( stats ).isMine ? 0.5f : 1f;

						// send info to those affected by blast for server side component to handle
						stats.OnNetworkDamage( damage * MPDamageModifier * damageCurve.Evaluate( Vector3.Distance( hitCollider.transform.position, tr.position ) ), -tr.forward, weaponType, playerPhotonViewID, PhotonView.Get( stats ).viewID.ID );
					}
					else	
					{
						stats.OnDamage( damage * damageCurve.Evaluate( Vector3.Distance( hitCollider.transform.position, tr.position ) ), -tr.forward, weaponType );
					}
				}
			}
		}
		
		// PlayEffects ends in DestroySelf, so this must be the last step.
		PlayEffects();
	}
	
	protected override void PlayAudio(Vector3 whereAt)
	{
		if(hitClip != null) 
		{
			AudioSource.PlayClipAtPoint(hitClip, whereAt, hitSoundVolume);
		}
	}
	
	[RPC]
	private void PlayEffects()
	{
		if(shakeCamera)
		{
			if(ignoreCameraDistanceForShake)
			{
				Camera.main.SendMessage("ShakeNow", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Camera.main.SendMessage("ShakeNow", transform.position, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		// instantiate
		GameObject.Instantiate( explodeEffect, tr.position, Quaternion.identity );
		
		DestroySelf( true );
	}
}
