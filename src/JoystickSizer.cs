/*
 * Scales the thumbstick's pixel inset by a screen-width multiplier, then places it vertically by a
 * saved fraction that Reposition can change later.
 */
using UnityEngine;

[RequireComponent (typeof(GUITexture))]
public class JoystickSizer : MonoBehaviour {
	private float multiplier=1.0f;
	private float origY;
	
	void Awake() {
		multiplier=1.0f;
		Rect r=guiTexture.pixelInset;
		
		// Widths below 800 keep the multiplier at 1. For example, a width of 1280 gives a multiplier
		// of 2, so an inset y of 10 becomes 20.
		if(Screen.width>=800 && Screen.width<1920) {
			multiplier=2.0f;
		} else if(Screen.width>=1920 && Screen.width<2048) {
			multiplier=3.0f;
		} else if(Screen.width>=2048) {
			multiplier=4.0f;
		}
		
		r.x*=multiplier;
		r.y*=multiplier;
		r.width*=multiplier;
		r.height*=multiplier;
		origY=r.y;
		float yFactor=PlayerPrefs.GetFloat("thumbpad-position",0f);
		// A yFactor of 0 keeps the scaled y, and a yFactor of 1 gives Screen.height minus the
		// height minus three times origY.
		r.y=Mathf.Lerp(origY,Screen.height-(r.height+3f*origY),yFactor);
		guiTexture.pixelInset=r;
	}
	
	public void Reposition(float yFactor) {
		Rect r=guiTexture.pixelInset;
		r.y=Mathf.Lerp(origY,Screen.height-(r.height+3f*origY),yFactor);
		guiTexture.pixelInset=r;
	}
}
