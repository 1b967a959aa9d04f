/*
 * Reads the door-armory value from DataManager, or from PlayerPrefs when no DataManager exists.
 * Unless the value is above zero, the attached door can never be unlocked.
 */
using UnityEngine;

[RequireComponent(typeof(DoorController))]
public class DoorArmory : MonoBehaviour
{
	void Awake()
	{
        bool initiallyOpen;
        var dm = DataManager.instance;
        if (dm != null)
        {
            initiallyOpen = dm.GetInt("door-armory", 0) > 0 ? true : false;
        }
        else
        {
            initiallyOpen = PlayerPrefs.GetInt("door-armory", 0) > 0 ? true : false;
        }

		var door = GetComponent<DoorController>();
		door.neverAllowUnlock = !initiallyOpen;
	}
}
