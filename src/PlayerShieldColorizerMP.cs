/*
 * Retints each listed renderer's _TintColor to respawnColor or defaultColor while keeping that
 * material's own alpha, so only the hue changes.
 */
using UnityEngine;

public class PlayerShieldColorizerMP : MonoBehaviour {
	public Color defaultColor;
	public Color respawnColor;
	public Renderer[] renderers;

	public void ColorOnPlayerRespawned() {
		Color color = respawnColor;
		foreach (Renderer r in renderers) {
			color.a = r.material.GetColor("_TintColor").a;
			r.material.SetColor("_TintColor", color);	
		}
	}

	public void ColorOnPickedUpStimKit() {
		Color color = defaultColor;
		foreach (Renderer r in renderers) {
			color.a = r.material.GetColor("_TintColor").a;
			r.material.SetColor("_TintColor", color);
		}
	}
}
