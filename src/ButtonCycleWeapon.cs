/*
 * Asks the HUD controller to cycle weapons forward as soon as a press begins, not on release.
 */
using UnityEngine;

public class ButtonCycleWeapon : MonoBehaviour {
	public HUDController hudController;
	private void Awake () {
	}
	
	void OnPress(bool isPressed) {
		if(isPressed) {
			hudController.CycleWeaponForward();
		}
	}
}
