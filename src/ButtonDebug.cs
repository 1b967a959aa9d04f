/*
 * Calls the menu controller's Developer method once a press is released.
 */
using UnityEngine;

public class ButtonDebug : MonoBehaviour {
	public MenuController menuController;
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.Developer();
		}
	}
}
