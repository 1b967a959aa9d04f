/*
 * Builds a digit sequence, capped at maxDigits, and mirrors it in sequenceLabel. Enter raises the
 * static OnKeypadSequenceEntered with the current sequence and leaves the sequence in place. Reset
 * empties it and raises OnKeypadReset, while ClearKeypad empties it without raising any event.
 * Enabling or disabling the component switches every child collider, so the keys take presses only
 * while the controller is enabled.
 */
using UnityEngine;

public class KeypadController : MonoBehaviour {
	
	public delegate void KeypadControllerHandler(KeypadController keypad);
	public delegate void KeypadControllerSequenceHandler(KeypadController keypad, string sequence);
	
	public enum Key {
		None,
		Enter,
		Reset,
		Number,
	}
	
	public static event KeypadControllerSequenceHandler OnKeypadSequenceEntered;
	public static event KeypadControllerHandler OnKeypadReset;

	public UILabel sequenceLabel;
	public int maxDigits = 9;

	private string sequence = string.Empty;

	private void Awake() {
		sequenceLabel.text = string.Empty;
	}
	
	private void OnEnable() {
		Collider[] colliders = GetComponentsInChildren<Collider>();
		
		foreach (Collider collider in colliders) {
			collider.enabled = true;
		}
	}
	
	private void OnDisable() {
		Collider[] colliders = GetComponentsInChildren<Collider>();
		
		foreach (Collider collider in colliders) {
			collider.enabled = false;
		}
	}
	
	public void ResetKeypad() {
		sequence = string.Empty;
		sequenceLabel.text = sequence;
		
		if (OnKeypadReset != null) {
			OnKeypadReset(this);
		}
	}

	public void ClearKeypad() {
		sequence = string.Empty;
		sequenceLabel.text = sequence;
	}
	
	public void KeyPressed(Key key, string number) {
		switch (key) {
		case Key.Reset:
			ResetKeypad();
			break;
		case Key.Number:
			// With the default of 9, further Number keys are ignored once nine digits are held.
			if (sequence.Length < maxDigits) {
				sequence += number;
				sequenceLabel.text = sequence;
			}
			break;
		case Key.Enter:
			if (OnKeypadSequenceEntered != null) {
				OnKeypadSequenceEntered(this, sequence);
			}
			break;
		}
	}
}
