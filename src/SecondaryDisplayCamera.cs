/*
 * Moves the attached camera's output between the secondary display and the main display by
 * following SecondaryDisplayManager's static connect and disconnect events. It subscribes in Awake
 * and unsubscribes in OnDestroy, so destroyed cameras do not stay on the static event lists. Start
 * handles a display that was already connected before this component started.
 */
using UnityEngine;

/*
 * This component, when attached to a camera, will render its content on the secondary display (if one is available)
 * 
 */
 
[RequireComponent(typeof(Camera))]
public class SecondaryDisplayCamera : MonoBehaviour {

	
	// Use this for initialization
	void Awake () {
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
		// Points the camera's rendering at the given display's color and depth buffers.
		camera.SetTargetBuffers(display.colorBuffer, display.depthBuffer);
	}

	void HandleSecondaryDisplayManagerOnSecondaryDisplayDisconnected (Display display)
	{
		camera.SetTargetBuffers(Display.main.colorBuffer, Display.main.depthBuffer);
	}
}
