/*
 * Explodes a barrel, damaging nearby targets and showing an explosion effect, a scorch mark and a
 * camera shake. When networked, NetworkExplode sends the Explode RPC to all clients, and each
 * hides its barrel afterward.
 */
using UnityEngine;
using System.Linq;

public class ExplodingBarrel : MonoBehaviour {
	public LayerMask damageLayers;
	public bool shakeCamera = true;
	public bool ignoreCameraDistanceForShake;

	public float damage = 25f;
	public float explosionRadius = 20f;

	public WeaponType weaponType = WeaponType.Explosive;
	public AnimationCurve damageCurve;

	public GameObject explodeEffect;

	public bool showFloorScorchMark = true;
	public GameObject scorchMarkFloorPrefab;
	public Transform scorchFloorRef;
	[HideInInspector]
	public GameObject scorchMarkFloor;

	private bool connected;

	private PhotonView pv;

	private void Awake() {
		if (showFloorScorchMark && scorchMarkFloorPrefab) {
			// The scorch mark is placed 0.01 above the reference and kept hidden until the
			// explosion, so it draws just above the floor.
			scorchMarkFloor = Instantiate(scorchMarkFloorPrefab, 
			                              scorchFloorRef.position + Vector3.up * 0.01f,
			                              scorchFloorRef.rotation) as GameObject;
			scorchMarkFloor.SetActive(false);
		}

		if (PhotonNetwork.connected) {
			connected = true;
			pv = PhotonView.Get (this);
		}
	}

	private void NetworkExplode() {
		pv.RPC("Explode", PhotonTargets.All);
	}

	[RPC]
	private void Explode() {
		// Only colliders on damageLayers within the radius are considered.
		var overlaps = Physics.OverlapSphere(transform.position, explosionRadius, damageLayers);

		foreach (var overlap in overlaps) {
			// The linecast ignores damageLayers, so only other geometry between the barrel and a
			// target blocks the damage.
			var raycast = Physics.Linecast(transform.position, overlap.transform.position, ~damageLayers);

			if (!raycast) {
				var stats = overlap.GetComponentInChildren<Stats>();

				if (stats) {
					// Damage scales by the curve at the target's distance; with damage 25 and a
					// curve value of 0.5 at 10 units, the target takes 12.5.
					stats.OnDamage(damage * damageCurve.Evaluate(Vector3.Distance(overlap.transform.position, transform.position)), (-transform.forward), weaponType);
				}
			}
		}

		if (showFloorScorchMark && scorchMarkFloor) {
			scorchMarkFloor.SetActive(true);
		}

		if (connected) {
			Deactivate();
		}



		Instantiate(explodeEffect, transform.position, Quaternion.identity);

		// The first branch sends no position, so the shake ignores how far the barrel is from the
		// camera; DontRequireReceiver avoids an error if no receiver exists.
		if (shakeCamera) {
			if (ignoreCameraDistanceForShake) {
				Camera.main.SendMessage("ShakeNow", SendMessageOptions.DontRequireReceiver);
			} else {
				Camera.main.SendMessage("ShakeNow", transform.position, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void Deactivate() {

		gameObject.SetActive(false);
	}

}
