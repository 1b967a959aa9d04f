/*
 * Calls the menu controller's Options method once a press is released.
 */
using UnityEngine;

public class ButtonOptions : MonoBehaviour {
	
	public MenuController menuController;
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.Options();
		}
	}
}
