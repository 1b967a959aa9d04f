/*
 * Pauses through the HUD controller as soon as a press begins.
 */
using UnityEngine;

public class ButtonPause : MonoBehaviour {
	public HUDController hudController;
	
	private void Awake () {
	}
	
	private void OnPress(bool isPressed) {
		if(isPressed) {
			hudController.Pause();
		}
	}
}
