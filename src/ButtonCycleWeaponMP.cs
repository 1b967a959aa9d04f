/*
 * HUD button that cycles to the next weapon on press-down.
 */
using UnityEngine;

public class ButtonCycleWeaponMP : MonoBehaviour
{
	public HUDControllerMP hudController;
	
	void Awake()
	{
	}
	
	void OnPress(bool isPressed)
    {
        if (isPressed)
			hudController.CycleWeaponForward();
    }	
}
