/*
 * Switches the attached camera's clear flags and background color to the inspector values while a
 * secondary display is connected, and restores the values captured in Awake when it disconnects.
 * SecondaryDisplayManager's static events drive both changes. Start applies the connected settings
 * if a display was already found before this component started.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SecondaryDisplayFillCamera : MonoBehaviour {

	public  CameraClearFlags clearFlags;
	public  Color backgroundColor;
	
	private CameraClearFlags originalClearFlags;
	private Color originalBackgroundColor;
	
	
	void Awake () {
		// These are captured before any handler can run, so a disconnect restores the camera's own
		// starting settings.
		originalClearFlags = camera.clearFlags;
		originalBackgroundColor = camera.backgroundColor;

		SecondaryDisplayManager.OnSecondaryDisplayConnected +=  HandleSecondaryDisplayManagerOnSecondaryDisplayConnected;
		SecondaryDisplayManager.OnSecondaryDisplayDisconnected += HandleSecondaryDisplayManagerOnSecondaryDisplayDisconnected;
	}
	
	void Start() {
		if (SecondaryDisplayManager.Instance.SecondaryDisplay != null) {
			HandleSecondaryDisplayManagerOnSecondaryDisplayConnected(SecondaryDisplayManager.Instance.SecondaryDisplay);
		}
	}
	
	void OnDestroy() {
		SecondaryDisplayManager.OnSecondaryDisplayConnected -=  HandleSecondaryDisplayManagerOnSecondaryDisplayConnected;
		SecondaryDisplayManager.OnSecondaryDisplayDisconnected -= HandleSecondaryDisplayManagerOnSecondaryDisplayDisconnected;
		
	}
	
	void HandleSecondaryDisplayManagerOnSecondaryDisplayConnected (Display display)
	{
		camera.clearFlags = clearFlags;
		camera.backgroundColor = backgroundColor;
	}

	void HandleSecondaryDisplayManagerOnSecondaryDisplayDisconnected (Display display)
	{
		camera.clearFlags = originalClearFlags;
		camera.backgroundColor = originalBackgroundColor;
	}
}
