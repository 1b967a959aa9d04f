/*
 * Reads the generation and intro flag from DataManager once in Awake, then passes both to
 * MenuController.Play on release.
 */
using UnityEngine;

public class ButtonPlay : MonoBehaviour {
	
	public MenuController menuController;
	public UILabel buttonLabel;
	private int generation = 1;
	private bool showIntro = true;
	
	private void Awake() {
		DataManager dm = DataManager.instance;
		// Without a DataManager the defaults stay: generation 1, intro shown; any stored showIntro
		// above 0 counts as true.
		if(dm != null) {
			generation = dm.GetInt("generation", 1);
			showIntro  = (dm.GetInt("showIntro", 1) > 0);
		}
	}
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			menuController.Play(showIntro, generation);
		}
	}
}
