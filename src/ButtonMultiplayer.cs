/*
 * Calls the menu controller's Lobby method once a press is released, not when it begins.
 */
using UnityEngine;

public class ButtonMultiplayer : MonoBehaviour {
	public MenuController menuController;
	public UILabel buttonLabel;
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.Lobby();
		}
	}
}
