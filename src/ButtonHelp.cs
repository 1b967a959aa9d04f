/*
 * Calls the menu controller's Help method once a press is released.
 */
using UnityEngine;

public class ButtonHelp : MonoBehaviour {

	public MenuController menuController;
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.Help();
		}
	}
	
}
