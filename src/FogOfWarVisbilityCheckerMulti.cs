/*
 * Shows or hides renderers and behaviours each frame according to fog-of-war visibility at this
 * object's position.
 */
using UnityEngine;

public class FogOfWarVisbilityCheckerMulti : MonoBehaviour {

	public Renderer[] renderers;
	public Behaviour[] behaviours;

	/// <summary>
	/// Static, so the FogOfWar search runs once and is shared by all instances.
	/// </summary>
	private static FogOfWar fow;

	private Transform me;

	private void Start() {
		if (fow == null) {
			fow = FindObjectOfType(typeof(FogOfWar)) as FogOfWar;
		}

		me = transform;
	}

	private void LateUpdate() {
		// While UpdateFog is false, the last visibility state is kept.
		if (fow != null && fow.UpdateFog) {
			bool visible = fow.IsVisible (me.position);

			foreach (var render in renderers) {
				render.enabled = visible;
			}

			foreach (var behaviour in behaviours) {
				behaviour.enabled = visible;
			}
		}
	}
}
