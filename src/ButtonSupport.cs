/*
 * On release, opens the Android email composer with a fixed support address and subject and an
 * empty body.
 */
using UnityEngine;

public class ButtonSupport : MonoBehaviour {

	private void OnPress(bool isPressed) {
		if(!isPressed) {
			EtceteraAndroid.showEmailComposer("support@studio.example", "[Sol Runner, Android] Support Request", string.Empty, false);
		}
	}
}
