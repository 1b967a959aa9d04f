/*
 * Receives press events, but neither press nor release triggers any action here.
 */
using UnityEngine;

public class ButtonShowLeaderboards : MonoBehaviour {

	private void OnPress(bool isPressed) {
		if(!isPressed) {
		}
	}
}
