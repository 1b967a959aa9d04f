/*
 * On release, sends the configured method name to the HUD controller via SendMessage; an empty
 * name sends nothing.
 */
using UnityEngine;

public class ButtonDismiss : MonoBehaviour {
	public HUDController hudController;
	public string dismissMessage;
	
	private void Awake () {
	}
	
	private void OnPress(bool isPressed) {
		if(!isPressed && dismissMessage.Length > 0) {
			hudController.SendMessage(dismissMessage);
		}
	}
}
