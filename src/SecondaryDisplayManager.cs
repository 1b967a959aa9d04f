using UnityEngine;

/*
 * This script monitors and reports on the state of a secondary display
 * and sets its rendering resolution when it is connected.
 * 
 */
public class SecondaryDisplayManager : MonoBehaviour {

	public delegate void SecondaryDisplayManagerHandler (Display display);
	public static event SecondaryDisplayManagerHandler OnSecondaryDisplayConnected;
	public static event SecondaryDisplayManagerHandler OnSecondaryDisplayDisconnected;
	
	public float pollTime = 1; // check for changes to secondary display every pollTime seconds
	public bool  autoSetSecondaryRenderingResolution = true; // if true set the rendering resolution to match the secondary display
	public bool  maintainMainScreenAspectRatio; // if true maintain aspect ratio when autosetting resolution
	public bool  forceSecondaryResolution; // if true set rendering resolution to forceRenderingResolution regardless of device resolution
	public int   forceRenderingResolutionWidth  = 1920;
	public int   forceRenderingResolutionHeight = 1080;
	public float defaultBrightness = 1;
	private static SecondaryDisplayManager instance;
	private float brightness;
	
	void Awake () {
		brightness = defaultBrightness;
	}
	
	void Start() {
		InvokeRepeating("MonitorSecondaryDisplay", 0, pollTime);
	}
	
	public static SecondaryDisplayManager Instance {
		get { 
			if (! instance)
				instance = FindObjectOfType(typeof(SecondaryDisplayManager)) as SecondaryDisplayManager; 
			return instance; 
		}
	}
	
	public Display SecondaryDisplay {
		get;
		set;
	}
	
	public float Brightness {
		get {
			return brightness;
		}
		set {
			brightness = value;
		}
	}
	
	private void MonitorSecondaryDisplay () {
		if ((SecondaryDisplay == null) && (Display.displays.Length > 1)) {
			SecondaryDisplay = Display.displays[1];
			
			float width = SecondaryDisplay.systemWidth;
			float height = SecondaryDisplay.systemHeight;
			
			if (autoSetSecondaryRenderingResolution) {
				if (forceSecondaryResolution) {
					SecondaryDisplay.SetRenderingResolution(forceRenderingResolutionWidth, forceRenderingResolutionHeight);
				} else {
					if (maintainMainScreenAspectRatio) {
						float mainWidth = Display.displays[0].systemWidth;
						float mainHeight = Display.displays[0].systemHeight;
						width = height * mainWidth / mainHeight;
						if (Debug.isDebugBuild) {
							Debug.Log(string.Format("Maintaining aspect ratio of main screen: {0}", mainWidth / mainHeight));	
						}
					}
					SecondaryDisplay.SetRenderingResolution((int) width, (int) height);
				}
			}
			
			if (OnSecondaryDisplayConnected != null) {
				OnSecondaryDisplayConnected(SecondaryDisplay);
			}
			
			if (Debug.isDebugBuild) {
				Debug.Log(string.Format("Secondary display connected (system: {0}x{1}, rendering: {2}x{3})", (int) width, (int) height, SecondaryDisplay.renderingWidth, SecondaryDisplay.renderingHeight));
			}
		} else if ((SecondaryDisplay != null) && (Display.displays.Length == 1)) {
			SecondaryDisplay = null;
			
			if (OnSecondaryDisplayDisconnected != null) {
				OnSecondaryDisplayDisconnected(SecondaryDisplay);
			}
			
			if (Debug.isDebugBuild) {
				Debug.Log("Secondary display disconnected");
			}
		}
			
	}

}
