/*
 * Cycles a shared index through QualityManager.GraphicSetting, wrapping at both ends. It applies
 * each new value through QualityManager on release and shows its name upper-cased.
 */
using UnityEngine;

public class ButtonGraphicsQuality : MonoBehaviour {

	public enum Direction {
		Forward,
		Backward
	}

	public Direction direction;
	public UILabel valueLabel;
	
	private QualityManager qm;
	/// <summary>
	/// Static and shared by all instances; -1 means unread, so only the first Awake copies
	/// QualityManager's current setting.
	/// </summary>
	private static int graphicSetting = -1;

	private void Awake() {
		qm = QualityManager.Instance;
		if(graphicSetting == -1) {
			graphicSetting = (int)qm.CurrentGraphicSetting;
		}
		valueLabel.text = ((QualityManager.GraphicSetting)graphicSetting).ToString().ToUpper();
	}
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			int allGraphicSetting = System.Enum.GetValues(typeof(QualityManager.GraphicSetting)).Length;
			
			switch(direction) {
			case Direction.Forward:
				// Forward wraps from the last value back to 0, and Backward wraps from 0 to the
				// last value.
				graphicSetting = (graphicSetting + 1) % allGraphicSetting;
				break;
			case Direction.Backward:
				--graphicSetting;
				if(graphicSetting < 0) {
					graphicSetting = allGraphicSetting - 1;
				}
				break;
			}
			
			qm.ApplyGraphicSetting((QualityManager.GraphicSetting)graphicSetting, false);
			valueLabel.text = ((QualityManager.GraphicSetting)graphicSetting).ToString().ToUpper();
		}
	}
}
