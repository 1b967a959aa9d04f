/*
 * HUD button that pauses through the HUD controller on press-down.
 */
using UnityEngine;

public class ButtonPauseMP : MonoBehaviour
{
	public HUDControllerMP hudController;
	
	void Awake()
	{
	}
	
	void OnPress(bool isPressed)
    {
        if (isPressed)
			hudController.Pause();
    }	
}
