/*
 * Steps a shared difficulty index forward or backward through Player.Difficulty, wrapping at both
 * ends. It shows the name upper-cased and saves the index to PlayerPrefs on each release.
 */
using UnityEngine;

public class ButtonDifficulty : MonoBehaviour {

	public enum Direction {
		Forward,
		Backward
	}
	
	public Direction direction;
	public UILabel difficultyValueLabel;
	/// <summary>
	/// Static, so all instances share one value; -1 means it is not yet loaded from PlayerPrefs,
	/// which defaults to 1.
	/// </summary>
	private static int difficulty = -1;

	private void OnEnable() {
		if(difficulty == -1) {
			difficulty = PlayerPrefs.GetInt("difficulty", 1);
		}
		difficultyValueLabel.text = ((Player.Difficulty)difficulty).ToString().ToUpper();
	}

	private void OnPress(bool isPressed) {
		if(!isPressed) {
			int allDifficulties = System.Enum.GetValues(typeof(Player.Difficulty)).Length;
			
			switch(direction) {
			case Direction.Forward:
				difficulty = (difficulty + 1) % allDifficulties;
				break;
			case Direction.Backward:
				// With three values, for example, 0 would drop to -1 and wrap to 2.
				--difficulty;
				if(difficulty < 0) {
					difficulty = allDifficulties - 1;
				}
				break;
			}
			
			// Save the value to persist beyond game sessions
			PlayerPrefs.SetInt("difficulty", difficulty);
			difficultyValueLabel.text = ((Player.Difficulty)difficulty).ToString().ToUpper();
		}
	}
}
