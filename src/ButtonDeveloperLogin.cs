/*
 * Runs a developer log-in as a chain of PlayHavenAPI events. A release with both fields filled
 * shows "Logging In...", disables the button and calls Login. Success saves the username and looks
 * up the Sol Runner game. A found game's token and secret are applied to PlayHavenManager, stored
 * in PlayerPrefs, and the PlayHaven menu opens. Failure, an unknown error or a missing game goes
 * back.
 */
using UnityEngine;

public class ButtonDeveloperLogin : MonoBehaviour {

	public UILabel label;
	public MenuController menuController;
	public Textfield phDeveloperUsernameTextfield;
	public Textfield phDeveloperPasswordTextfield;
	
	private PlayHavenAPI playHavenAPI;
	/// <summary>
	/// Captured in Awake so ResetButton can restore it after the "Logging In..." text.
	/// </summary>
	private string originalLabelText;
	private UIButton button;
	
	// Use this for initialization
	private void Awake () {
		button = GetComponent<UIButton>();
		originalLabelText = label.text;
		
		playHavenAPI = PlayHavenAPI.Instance;
		// Login and FindSolRunnerGame answer only through these events, so each next step runs in
		// the handlers below.
		playHavenAPI.OnLoggedInSuccessful 	+= OnLoggedInSuccessful;
		playHavenAPI.OnLoggedInFailed 		+= OnLoggedInFailed;	
		playHavenAPI.OnUnknownError 		+= OnUnknownError;
		playHavenAPI.OnSolRunnerGameFound	+= OnSolRunnerGameFound;
		playHavenAPI.OnSolRunnerGameNotFound += OnSolRunnerGameNotFound;
		
		// Prefills the fields from earlier sessions; a missing key leaves the field empty.
		phDeveloperUsernameTextfield.labelWithText.text = PlayerPrefs.GetString("ph-developer-username", string.Empty);
		phDeveloperPasswordTextfield.labelWithText.text = PlayerPrefs.GetString("ph-developer-password", string.Empty);
	}
	
	private void OnEnable() {
		// In case the button is disabled after an impulse, this will reset things
		ResetButton();
	}
	
	private void OnPress(bool isPressed) {
		if(!isPressed) {
			string username = phDeveloperUsernameTextfield.labelWithText.text;
			string password = phDeveloperPasswordTextfield.labelWithText.text;
			
			// If either field is empty, no request is sent and the menu just goes back.
			if(string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) {
				menuController.Back();
			} else {
				label.text = "Logging In...";
				// Disabled so repeated releases cannot start a second Login while one is pending.
				button.isEnabled = false;
				playHavenAPI.Login(username, password);
			}
		}
	}
	
	private void ResetButton() {
		label.text = originalLabelText;
		button.isEnabled = true;
	}
	
	private void OnLoggedInSuccessful() {
		ResetButton();
		
		PlayerPrefs.SetString("ph-developer-username", phDeveloperUsernameTextfield.labelWithText.text);
		// the password is kept nowhere on the device (and one kept before is dropped): it is typed for each log-in
		PlayerPrefs.DeleteKey("ph-developer-password");
		
		// Second step of the chain: the answer arrives in OnSolRunnerGameFound or
		// OnSolRunnerGameNotFound.
		playHavenAPI.FindSolRunnerGame();
	}

	private void OnUnknownError() {
		if(Debug.isDebugBuild) { Debug.LogWarning("Unknown error"); }
		menuController.Back();
	}
	
	private void OnLoggedInFailed() {
		if(Debug.isDebugBuild) { Debug.LogWarning("Login failed"); }
		ResetButton();
		menuController.Back();
	}
	
	private void OnSolRunnerGameFound() {
		if(Debug.isDebugBuild) { Debug.Log("Sol Runner game found"); }
		ResetButton();

		var solRunnerGame = playHavenAPI.SolRunnerGame;
	
		// The found keys take effect now and are also saved under ph-token and ph-secret for later
		// sessions.
		PlayHavenManager.instance.SetKeys(solRunnerGame.token, solRunnerGame.secret);
		PlayerPrefs.SetString("ph-token",  solRunnerGame.token);
		PlayerPrefs.SetString("ph-secret", solRunnerGame.secret);
		menuController.PlayHavenMenu();
	}
	
	private void OnSolRunnerGameNotFound() {
		if(Debug.isDebugBuild) { Debug.LogWarning("Sol Runner game not found"); }
		ResetButton();
		menuController.Back();
	}
}
