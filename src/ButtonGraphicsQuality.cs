using UnityEngine;

public class ButtonGraphicsQuality : MonoBehaviour {

	public enum Direction {
		Forward,
		Backward
	}

	public Direction direction;
	public UILabel valueLabel;
	
	private QualityManager qm;
	private static int q = -1;

	private void Awake() {
		qm = QualityManager.Instance;
		if(q == -1) {
			q = (int)qm.CurrentGraphicSetting;
		}
		valueLabel.text = ((QualityManager.GraphicSetting)q).ToString().ToUpper();
	}
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			int allGraphicSetting = System.Enum.GetValues(typeof(QualityManager.GraphicSetting)).Length;
			
			switch(direction) {
			case Direction.Forward:
				q = (q + 1) % allGraphicSetting;
				break;
			case Direction.Backward:
				--q;
				if(q < 0) {
					q = allGraphicSetting - 1;
				}
				break;
			}
			
			qm.ApplyGraphicSetting((QualityManager.GraphicSetting)q, false);
			valueLabel.text = ((QualityManager.GraphicSetting)q).ToString().ToUpper();
		}
	}
}
