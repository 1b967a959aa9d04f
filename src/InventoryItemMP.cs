/*
 * A networked pickup. When a collider tagged "Player" enters it, the item applies an effect chosen
 * by a substring of itemId and plays a sound. It then sends an RPC telling every client to hide
 * the item and show it again after a delay.
 */
using UnityEngine;

public class InventoryItemMP : MonoBehaviour {
	
	public int quantity = 1;
	public float respawnTime = 10.0f;
	
	public string itemId;
	public AudioSource audioSource;
	private PhotonView pv;
	
	private void Awake() {
		gameObject.layer = LayerMask.NameToLayer("Player");
		pv = PhotonView.Get(this);
		
		if(itemId.Contains("stim")) {
			// Stim items take twice as long to respawn, so the default of 10 becomes 20 seconds.
			respawnTime *= 2.0f;
		}
	}
	
	// handle
	private void OnTriggerEnter (Collider other) {
		if( other.tag != "Player" )
			return;
		
		Stats stats = other.GetComponent<Stats>();
		if(stats) {
			// The checks run in the order health, armor, stim. A health or armor kit touched while
			// that stat is full reaches the final return and stays in place.
			if(itemId.Contains("health") && stats.health < stats.maxHealth) {
				stats.HealthMod(25, true);
			}
			else if (itemId.Contains("armor") && stats.armor < stats.maxArmor) {
				stats.ArmorMod(25, true);
			}
			else if (itemId.Contains("stim")) {
				stats.PickupStim(10.0f);
				other.BroadcastMessage("ColorOnPickedUpStimKit", SendMessageOptions.DontRequireReceiver);
			}
			else {
				return;
			}
		}
		
		audioSource.Play();
		
		pv.RPC("PickupItem", PhotonTargets.All, respawnTime);
	}
	
	public void Respawn(float interval) {
		// An interval of 0 falls back to the first instantiation data value, which is the
		// spawner's initialDelay.
		pv.RPC("PickupItem", PhotonTargets.All, interval == 0 ? (float) pv.instantiationData[0] : interval);
	}
	
	// helper
	private void MakeInvisible () {
		collider.enabled = false;
		light.enabled = false;
		renderer.enabled = false;
	}
	
	// helper
	private void MakeVisible () {
		collider.enabled = true;
		light.enabled = true;
		renderer.enabled = true;
		
	}
	
	[RPC]
	private void PickupItem(float time) {
		
		// Cancelling any pending reappearance first stops an earlier pickup's timer from showing
		// the item too soon.
		CancelInvoke("MakeVisible");
		
		MakeInvisible();
		
		Invoke("MakeVisible", time);
	}
}
