/*
 * Opens a fixed page in an Android web view once a press is released.
 */
using UnityEngine;

public class ButtonFacebook : MonoBehaviour {

	private void OnPress(bool isPressed) {
		if(!isPressed) {
			
			EtceteraAndroid.showWebView("Studio Name", "http://www.facebook.com/examplegamepage");
		}
	}
}
