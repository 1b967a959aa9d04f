/*
 * Pickup that adds its ammo to the Armory found on a Player-tagged collider that enters its
 * trigger. It then plays its clip and counts the pickup with the mission controller. Start adds it
 * to the mission total.
 */
using UnityEngine;

public class ArmoryItem : MonoBehaviour {
  public string weaponName = string.Empty;
  public int ammo = 0;
  public AudioClip audioClip = null;
  public bool oneTimeUse = true;
  
	protected virtual void Awake () {
    gameObject.layer = LayerMask.NameToLayer ("Player");
	}

  void Start () {
    MissionController missionController = MissionController.Instance;
    if (missionController != null) {
      missionController.TotalPickups++;
    }
  }
	
	void OnTriggerEnter (Collider other) {
    if (other.tag == "Player") {
      Armory armory = other.gameObject.GetComponentInChildren <Armory> ();
      if (armory != null) {
        armory.AddAmmo (weaponName, ammo);
      } else if (Debug.isDebugBuild) {
        Debug.LogError ("unable to locate armory on player");
      }
      AudioSource.PlayClipAtPoint (audioClip, transform.position);
      MissionController missionController = MissionController.Instance;
      if (missionController != null) {
        missionController.Pickups++;
      }
      // With oneTimeUse false the item stays active, so each new entry adds ammo and raises
      // Pickups again.
      if (oneTimeUse) {
        gameObject.SetActive (false);
      }
		}
	}
}
