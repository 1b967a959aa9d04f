/*
 * HUD button that sends the configured method name to the HUD controller on release; an empty name
 * does nothing.
 */
using UnityEngine;

public class ButtonDismissMP : MonoBehaviour
{
	public HUDControllerMP hudController;
	public string dismissMessage;
	
	void Awake()
	{
	}
	
	void OnPress(bool isPressed)
    {
        if (!isPressed && dismissMessage.Length > 0)
			hudController.SendMessage(dismissMessage);
    }	
}
