using UnityEngine;

public class FogOfWarSpawner : MonoBehaviour {

	public GameObject[] fogOfWarPrefabs;

	private GameObject fowInstance;

	private void Awake() {

		if (fogOfWarPrefabs.Length > 0) {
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

			fowInstance = Instantiate(fogOfWarPrefabs[fowIndex],
			                           transform.position,
			                           transform.rotation) as GameObject;
		}
	}

	private void Start() {
		StickToTransformPosition sticker = fowInstance.GetComponent<StickToTransformPosition>();

		if (sticker != null) {
			sticker.stickTo = Player.instanceGO.transform;
		}
	}

}
