/*
 * On release of the press, opens the armory through the menu controller.
 */
using UnityEngine;

public class ButtonArmory : MonoBehaviour {
	public MenuController menuController;

	private void OnPress(bool isPressed) {
		if (!isPressed) {
			menuController.Armory();
		}
	}
}
