/*
 * When an object tagged Player enters this trigger, hides that object and loads the scene named
 * menu after loadDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class LoadToMenu : MonoBehaviour {
	public float loadDelay = 2.0f;

	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.tag == "Player") {
			collider.gameObject.SetActive(false);
			StartCoroutine(LoadMenu());
		}
	}

	private IEnumerator LoadMenu() {
		yield return new WaitForSeconds(loadDelay);

		Application.LoadLevel("menu");
	}
}
