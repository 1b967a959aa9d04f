/*
 * Calls the menu controller's Back method once a press is released, not when it begins.
 */
using UnityEngine;

public class ButtonBack : MonoBehaviour {
	public MenuController menuController;
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.Back();
		}
	}
}
