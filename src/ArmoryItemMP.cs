/*
 * Weapon pickup. A player entering the trigger gets ammo through Armory.AddAmmo and hears the
 * pickup sound locally, and a PickupItem RPC hides the item on all clients and shows it again
 * after respawnTime seconds.
 */
using UnityEngine;

public class ArmoryItemMP : MonoBehaviour {
	public string weaponName;
	public int ammo;
	public float respawnTime = 10;
	public AudioClip audioClip;

	private PhotonView pv;
	private Renderer gunRenderer;

	protected virtual void Awake()
	{
		this.gameObject.layer = LayerMask.NameToLayer("Player");
		this.gunRenderer = this.transform.FindChild("Weapon").GetComponent<Renderer>();
		this.pv = PhotonView.Get(this);
	}
	
	void OnTriggerEnter(Collider other)
    {
		if(other.tag != "Player")
			return;
		
		Armory armory = other.gameObject.GetComponentInChildren<Armory>();
		// A full armory, where AddAmmo returns false, leaves the pickup in place; a player with no
		// Armory still takes it.
		if(armory != null && !armory.AddAmmo(weaponName, ammo))
			return;
		
		AudioSource.PlayClipAtPoint(audioClip, transform.position);
		pv.RPC("PickupItem", PhotonTargets.All, respawnTime);
    }

	public void Respawn(float interval) {
		pv.RPC("PickupItem", PhotonTargets.All, interval);
	}

	private void MakeInvisible() {
		collider.enabled = false;
		light.enabled = false;
		this.gunRenderer.enabled = false;
	}

	private void MakeVisible() {
		collider.enabled = true;
		light.enabled = true;
		this.gunRenderer.enabled = true;
	}

	[RPC]
	private void PickupItem(float time)
	{
		// Cancelling the pending MakeVisible restarts the hidden period from the latest pickup or
		// Respawn call.
		base.CancelInvoke("MakeVisible");
		this.MakeInvisible();
		base.Invoke("MakeVisible", time);
	}
}
