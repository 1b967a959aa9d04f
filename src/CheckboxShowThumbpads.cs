/*
 * Loads the show-thumbpads preference into the checkbox at Start, defaulting to shown. It tracks
 * each change through OnActivate and writes the last state to PlayerPrefs when disabled.
 */
using UnityEngine;

[RequireComponent(typeof(UICheckbox))]
public class CheckboxShowThumbpads : MonoBehaviour {

	private UICheckbox checkbox;
	/// <summary>
	/// Kept from OnActivate so OnDisable saves the last reported state.
	/// </summary>
	private bool isChecked;
	
	private void Awake() {
		checkbox = GetComponent<UICheckbox>();
	}
	
	private void Start() {
		int showThumbpad = PlayerPrefs.GetInt("show-thumbpads", 1);
		checkbox.isChecked = showThumbpad == 1;
	}
	
	private void OnActivate(bool isChecked) {
		this.isChecked = isChecked;
	}
	
	private void OnDisable() {
		PlayerPrefs.SetInt("show-thumbpads", isChecked ? 1 : 0);
		PlayerPrefs.Save();
		if(Debug.isDebugBuild) { Debug.Log("show-thumbpads: " + isChecked); }
	}
}
