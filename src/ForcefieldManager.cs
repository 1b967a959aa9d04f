/*
 * Only the master randomly switches each forcefield on or off, then sends the flag array by RPC so
 * all clients apply the same state. It repeats this after a random delay, and a new master takes
 * over the cycle.
 */
using UnityEngine;

[RequireComponent (typeof (PhotonView))]
public class ForcefieldManager : Photon.MonoBehaviour
{
	public float minChangeTime;
	public float maxChangeTime;
	public GameObject[] forcefields;
	
	private int activeForcefieldIndex;

	private bool[] activeFlags;

	private void Awake()
	{
		activeFlags = new bool[forcefields.Length];

		if(PhotonNetwork.isMasterClient)
			Rotate();
	}

	private void Rotate()
	{
		// Flip the values randomly.
		for(int i = 0; i < activeFlags.Length; i++) {
			// Each forcefield is switched on with roughly even odds.
			activeFlags[i] = Random.value > 0.5f;
		}

		// Inform all of flipped values.
		photonView.RPC("RotateForcefieldsOverNetwork", PhotonTargets.All, activeFlags);

		// Schedule a rotation.
		Invoke("Rotate", Random.Range(this.minChangeTime, this.maxChangeTime));
	}

	private void OnMasterClientSwitched() {
		if(PhotonNetwork.isMasterClient)
			Rotate();
	}

	[RPC]
	private void RotateForcefieldsOverNetwork(bool[] flags)
	{
		// Flags map to forcefields by index, so every client needs the same forcefields array
		// order.
		for(int i = 0; i < flags.Length; i++) {
			forcefields[i].SetActive(flags[i]);
		}
	}
}
