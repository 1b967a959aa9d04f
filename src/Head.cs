/*
 * Drives a head pickup: it pops out with a random impulse and spin. When it touches the player it
 * awards its XP and sends a PickupHead message, and it despawns after lifeTime if nobody collects
 * it.
 */
using UnityEngine;

public class Head : MonoBehaviour 
{
	public AudioClip pickupAudioClip;
	
	private int xp;
	public int XP
	{
		get{ return xp; }
		set{ xp = value; }
	}
	
	public float forceFactor = 1f;
	public float torqueFactor = 1f;
	public float upwardBias = 1f;
	public float lifeTime = 5f;
	
	void OnEnable()
	{
		// Random.value lies in 0..1 on each axis, so with upwardBias 1 and forceFactor 1 the
		// upward part falls between 1 and 2.
		rigidbody.AddForce( new Vector3( Random.value, Random.value + upwardBias, Random.value ) * forceFactor, ForceMode.Impulse );

		rigidbody.AddTorque( new Vector3( Random.value, Random.value, Random.value ) * torqueFactor, ForceMode.Impulse );
		
		if(audio)
		{
			audio.Play();
		}
		
		Invoke("AutoDestroy", lifeTime );
	}
	
	void OnDisable()
	{
		// Clearing motion and the pending timer lets a reused instance start fresh.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		CancelInvoke("AutoDestroy");
	}
	
	
	void OnCollisionEnter( Collision collision )
	{
		if( collision.gameObject.tag == "Player" )
		{
			Player.Instance.AwardXP( xp );
			
			collision.gameObject.SendMessage("PickupHead");
		
			if(pickupAudioClip)
			{
				AudioSource.PlayClipAtPoint(pickupAudioClip, transform.position );
			}
			
			Spawner.Destroy(gameObject);
		}
	}
	
	void AutoDestroy()
	{
		Spawner.Destroy(gameObject);
	}
}
