/*
 * Pickup for kits, handled when a Player-tagged collider enters its trigger. A substring of itemId
 * chooses which Player kit count to raise, and the new count goes out through the static
 * OnInventoryItemPickedUp event. An optional prefab is then spawned in place and the object is
 * deactivated. Start adds it to the mission's total pickups, and each collection raises the
 * collected count.
 */
using UnityEngine;

public class InventoryItem : MonoBehaviour {
  public delegate void InventoryItemHandler (string itemId, int quantity);
  public static event InventoryItemHandler OnInventoryItemPickedUp = null;
  
  public string itemId = string.Empty;
  public GameObject pickupPrefab;
  public int quantity = 1;
	
	void Awake () {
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
      int quant = 0;
      Player player = Player.Instance;
      if (player) {
        // The checks run in order: health, then armor, then stim. An id matching none still fires
        // the event, with quantity 0.
        if (itemId.Contains ("health")) {
          player.AddHealthKit (quantity);
          quant = player.HealthKitQuantity;
        } else if (itemId.Contains ("armor")) {
          player.AddArmorKit (quantity);
          quant = player.ArmorKitQuantity;
        } else if (itemId.Contains ("stim")) {
          player.AddStimKit (quantity);
          quant = player.StimKitQuantity;
        }
      }
      if (OnInventoryItemPickedUp != null) {
        OnInventoryItemPickedUp (itemId, quant);
      }
      if (pickupPrefab != null) {
        Instantiate (pickupPrefab, transform.position, transform.rotation);
      }
      MissionController missionController = MissionController.Instance;
      if (missionController != null) {
        missionController.Pickups++;
      }
      gameObject.SetActive (false);
		}
	}
}
