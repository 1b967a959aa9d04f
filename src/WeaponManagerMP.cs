using UnityEngine;

public class WeaponManagerMP : MonoBehaviour {

	public GameObject[] weapons;

	private PhotonView pv;

	void Awake() {
		pv = PhotonView.Get(this);

		// if this is not the local player, destroy all the 
		// particle emitters that make up the lazer 
		if (!pv.isMine) {
			foreach (GameObject go in weapons) {
				Transform laserDot = go.transform.FindChild("LaserDot");
				if (laserDot != null) {
					Destroy(laserDot.gameObject);
				}
			}
		}
	}

	private void OnWeaponSelected(int selection) {
		if (pv != null) {
			pv.RPC("UpdateSelectionOverNetwork", PhotonTargets.Others, selection);
		}
	}

	[RPC]
	private void UpdateSelectionOverNetwork(int selection) {
		foreach (GameObject go in weapons) {
			go.SetActive(false);
		}

		weapons[selection].SetActive(true);
	}
}
