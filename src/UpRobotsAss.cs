/*
 * Deals close-range damage to the player while the player stays in this trigger and the robot's
 * AutoFireMultiMuzzle is firing. It uses the firing script's rate, weapon type and damage, and
 * plays the hit sound at the player. The player Stats and the sound are cached once in Start from
 * Player.instanceGO.
 */
using UnityEngine;

public class UpRobotsAss : MonoBehaviour {

	public AutoFireMultiMuzzle robotAutoFireScript;
	public Collider hurtPlayerCollider;
	public int weaponCountMultiplier = 0;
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
		// set the robots DPS here :
		// get some variables (for slight optimization) :
		if (robotAutoFireScript) {
			frequency = robotAutoFireScript.frequency;
			weaponType = robotAutoFireScript.weaponType;
			hitSoundVolume = robotAutoFireScript.hitSoundVolume;
			// weaponCountMultiplier defaults to 0, which makes the damage 0 unless it is set.
			damagePerSecond = robotAutoFireScript.damagePerSecond * weaponCountMultiplier; // look at robotAutofire script to get ths :
		}
			
		player = Player.instanceGO;
		if (player) {
			sound = MaterialImpactManager.GetBulletHitSound(player.collider.sharedMaterial); // this gets me my clip : MaterialImpactManager ...
			targetHealth = player.GetComponent<Stats>(); // I handle damage here, not in autofire.
		}
	}
	   
	void OnTriggerStay( Collider other ) {
		
		if (robotAutoFireScript.firing) {
			if (other.tag == "Player" ) {
				// Allows at most frequency hits per second, each of damagePerSecond / frequency.
				// For example, 40 DPS at 4 per second gives 10 damage every 0.25 s.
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
}
