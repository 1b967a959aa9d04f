/*
 * Spawns one fog-of-war prefab picked by graphics quality and points it at the player's transform.
 */
using UnityEngine;

public class FogOfWarSpawner : MonoBehaviour {

	public GameObject[] fogOfWarPrefabs;

	private GameObject fowInstance;

	private void Awake() {

		if (fogOfWarPrefabs.Length > 0) {
			// Index 0 is the higher-quality prefab; index 1 is the default when no quality manager
			// exists.
			var fowIndex = 1;

			var quality = QualityManager.Instance;

			if (quality != null) {
				switch (quality.CurrentGraphicSetting) {
					case QualityManager.GraphicSetting.Good:
					case QualityManager.GraphicSetting.Beautiful:
					case QualityManager.GraphicSetting.Fantastic:
						fowIndex = 0;
						break;
					default:
						fowIndex = 1;
						break;
				}
			}

			// Clamping means a single-prefab array always uses index 0.
			fowIndex = Mathf.Min(fowIndex, fogOfWarPrefabs.Length - 1);

			fowInstance = Instantiate(fogOfWarPrefabs[fowIndex],
			                           transform.position,
			                           transform.rotation) as GameObject;
		}
	}

	private void Start() {
		// Runs in Start, after Awake has spawned the instance; a missing instance or sticker is
		// skipped.
		StickToTransformPosition sticker = fowInstance ? fowInstance.GetComponent<StickToTransformPosition>() : null;

		if (sticker != null) {
			sticker.stickTo = Player.instanceGO.transform;
		}
	}

}
