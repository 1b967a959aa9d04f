using UnityEngine;

public class ButtonDifficulty : MonoBehaviour {

	public enum Direction {
		Forward,
		Backward
	}
	
	public Direction direction;
	public UILabel difficultyValueLabel;
	private static int d = -1;

	private void OnEnable() {
		if(d == -1) {
			d = PlayerPrefs.GetInt("difficulty", 1);
		}
		difficultyValueLabel.text = ((Player.Difficulty)d).ToString().ToUpper();
	}

	private void OnPress(bool isPressed) {
		if(!isPressed) {
			int allDifficulties = System.Enum.GetValues(typeof(Player.Difficulty)).Length;
			
			switch(direction) {
			case Direction.Forward:
				d = (d + 1) % allDifficulties;
				break;
			case Direction.Backward:
				--d;
				if(d < 0) {
					d = allDifficulties - 1;
				}
				break;
			}
			
			// Save the value to persist beyond game sessions
			PlayerPrefs.SetInt("difficulty", d);
			difficultyValueLabel.text = ((Player.Difficulty)d).ToString().ToUpper();
		}
	}
}
