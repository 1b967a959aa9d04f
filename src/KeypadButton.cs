/*
 * On press release (OnPress with false), reports this button's key and digit string to its keypad
 * controller.
 */
using UnityEngine;

public class KeypadButton : MonoBehaviour {
	public KeypadController keypadController;
	public KeypadController.Key key;
	public string number;
	
	private void OnPress(bool isPressed) {
		if (!isPressed) {
			keypadController.KeyPressed(key, number);
		}
	}
}
