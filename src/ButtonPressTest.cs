/*
 * Writes a fixed debug line whenever an OnPress message reaches this object.
 */
using UnityEngine;

public class ButtonPressTest : MonoBehaviour {
	void OnPress(bool isPressed) {
		Debug.Log("ButtonPressTest::OnPress");
	}
}
