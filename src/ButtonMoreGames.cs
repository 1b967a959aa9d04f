/*
 * On release, requests the more_games content from PlayHavenManager, doing nothing when no manager
 * instance exists.
 */
using UnityEngine;

public class ButtonMoreGames : MonoBehaviour {

	private void OnPress(bool isPressed) {
		if(!isPressed) {
			PlayHavenManager phManager = PlayHavenManager.instance;
			if(phManager) {
				phManager.ContentRequest("more_games");
			}
		}
	}	
}
