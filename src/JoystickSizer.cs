/*
 * Scales the thumbstick's pixel inset by a screen-width multiplier, then places it vertically by a
 * saved fraction that Reposition can change later.
 */
using UnityEngine;

[RequireComponent (typeof(GUITexture))]
public class JoystickSizer : MonoBehaviour {
	private float m=1.0f;
	private float origY;
	
	void Awake() {
		m=1.0f;
		Rect r=guiTexture.pixelInset;
		
		// Widths below 800 keep m at 1. For example, a width of 1280 gives m of 2, so an inset y
		// of 10 becomes 20.
		if(Screen.width>=800 && Screen.width<1920) {
			m=2.0f;
		} else if(Screen.width>=1920 && Screen.width<2048) {
			m=3.0f;
		} else if(Screen.width>=2048) {
			m=4.0f;
		}
		
		r.x*=m;
		r.y*=m;
		r.width*=m;
		r.height*=m;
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
