/*
 * Calls the menu controller's LoadPlayHaven method once a press is released.
 */
using UnityEngine;

public class ButtonPlayHaven : MonoBehaviour {

	public MenuController menuController;
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.LoadPlayHaven();
		}
	}
}
