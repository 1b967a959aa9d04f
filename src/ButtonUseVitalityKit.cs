/*
 * When pressed while the player is alive and has a kit of this type, it uses one and plays the
 * clip if set. It then shows the new count as three digits and rechecks whether the quantity
 * button stays enabled.
 */
using UnityEngine;

public class ButtonUseVitalityKit : MonoBehaviour {
	public VitalityKitType type;
	public string productId;
	public UIButton quantityButton;
	public UILabel quantityLabel;
	public AudioClip clip;
	
	private Player player;
	
	private void Awake () {
	}
	
	private void Start() {
		player = Player.Instance;
	}
	
	private void OnPress(bool isPressed) {
		// Fetched again here in case Start has not run yet or found no Player.
		if(player == null) {
			player = Player.Instance;
		}
		
		if(isPressed && !player.Stats.isDead) {
			int quantity = player.KitQuantity(type);
			
			if(quantity > 0) {
				if(clip) {
					NGUITools.PlaySound(clip, 1, 1);
				}
				player.UseKit(type);
				// Zero-padded to three digits: a count of 7 shows as 007.
				quantityLabel.text = string.Format("{0:d3}", player.KitQuantity(type));
				// The enable check waits a quarter second here; with no kits left, it runs at
				// once.
				Invoke("EvaluateDisableButton", 0.25f);
			} else {
				EvaluateDisableButton();
			}
		}
	}
	
	private void EvaluateDisableButton() {
		quantityButton.isEnabled = player.KitQuantity(type) > 0;
	}
}
