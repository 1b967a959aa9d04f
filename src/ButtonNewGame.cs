/*
 * Calls the menu controller's StartNewGame method once a press is released, not on touch-down.
 */
using UnityEngine;

public class ButtonNewGame : MonoBehaviour {
	public MenuController menuController;

	private void Awake () {
	}
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.StartNewGame();
		}
	}
}
