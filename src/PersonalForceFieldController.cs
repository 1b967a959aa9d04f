/*
 * Grows this transform from zero to its Awake scale when OnStimKitPickedUp runs, and shrinks it
 * back to zero on OnStimKitExpired. Activation shows the renderers before growing. Deactivation
 * hides them before shrinking.
 */
using UnityEngine;
using System.Collections;

public class PersonalForceFieldController : MonoBehaviour {
	public Renderer[] renderers;
	public float activationSpeed = 1f;
	public float deactivationSpeed = 1f;
	Vector3 sourceScale;
	Transform me;
	
	void Awake () {
		me = transform;
		sourceScale = me.localScale;
	}
	
	void OnStimKitPickedUp () {
		StartCoroutine (Activate());
	}
	
	IEnumerator Activate () {
		foreach (Renderer renderer in renderers) {
			renderer.enabled = true;
		}
		float startTime = Time.time, currTime = 0f;
		while (currTime <= 1f) {
			// Progress is elapsed seconds divided by the speed, so the speed acts as a duration.
			// With 2, the scale is halfway after 1 second. Lerp clamps the final pass, which runs
			// past 1.
			currTime = (Time.time - startTime) / activationSpeed;
			me.localScale = Vector3.Lerp (Vector3.zero, sourceScale, currTime);
			yield return null;
		}
	}
	
	void OnStimKitExpired () {
		StartCoroutine (Deactivate());
	}
	
	IEnumerator Deactivate () {
		foreach (Renderer renderer in renderers) {
			renderer.enabled = false;
		}
		float startTime = Time.time, currTime = 0f;
		while (currTime <= 1f) {
			currTime = (Time.time - startTime) / deactivationSpeed;
			me.localScale = Vector3.Lerp (sourceScale, Vector3.zero, currTime);
			yield return null;
		}
	}
}
