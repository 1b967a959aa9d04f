/*
 * Lets a turret hurt the player at close range. The player entering or leaving this trigger sets
 * playerUpMyAss on the turret's AutoFireMultiMuzzle, and while the turret fires and he stays in it,
 * the player Stats cached in Start takes timed damage with a hit sound.
 */
using UnityEngine;

public class UpTurretsAss : MonoBehaviour 
{
	public AutoFireMultiMuzzle turretAutofireScript;
	public Collider hurtPlayerCollider;
	private AudioClip sound;
	private GameObject player;
	
	private WeaponType weaponType;
	private Stats targetHealth;
	
	private float frequency;
	
	private float lastDamageTime;
	private float damagePerSecond;
    private float hitSoundVolume;

	void Start ()
	{
		// set the turret's DPS here :
		// get some variables (for slight optimization) :
		if (turretAutofireScript) {
			frequency = turretAutofireScript.frequency;
			weaponType = turretAutofireScript.weaponType;
			hitSoundVolume = turretAutofireScript.hitSoundVolume;
			damagePerSecond = turretAutofireScript.damagePerSecond; // look at turretAutofireScript script to get this.
		}
			
		player = Player.instanceGO;
		if (player) {
			sound = MaterialImpactManager.GetBulletHitSound(player.collider.sharedMaterial); // this gets me my clip : MaterialImpactManager ...
			targetHealth = player.GetComponent<Stats>(); // I handle damage here, not in autofire.
		}
	}
	  
	/// <summary>
	/// Only the player entering or leaving sets the flag.
	/// </summary>
	void OnTriggerEnter ( Collider other ) {
		if (other.tag == "Player")
			turretAutofireScript.playerUpMyAss = true;
		}
	
	void OnTriggerExit ( Collider other ) {
		if (other.tag == "Player")
			turretAutofireScript.playerUpMyAss = false;
	}
	
	void OnTriggerStay ( Collider other ) {
		
			// Only the player staying inside drives the damage, which goes to the cached player.
			if (turretAutofireScript.firing && other.tag == "Player") {
				// Each hit is damagePerSecond / frequency, at most frequency times a second. For
				// example, 30 DPS at 3 per second gives 10 damage every third of a second.
				if ( Time.time > lastDamageTime + (1/frequency) )
				{
					targetHealth.OnDamage( damagePerSecond/frequency, -transform.position, weaponType );
					
	                // sounds :
	                AudioSource.PlayClipAtPoint( sound, player.transform.position, hitSoundVolume );
	                
					lastDamageTime = Time.time;
				}
			}
	}
}
