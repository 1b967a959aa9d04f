/*
 * Toggles the attached Switch when the player enters the room and again when the room is cleared.
 * Each toggle can be delayed, and a delay of 0 or less toggles immediately. After the cleared
 * toggle the component disables itself, so later messages are ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Switch))]
public class SwitchRoomEncounter : MonoBehaviour
{
	public float enterTriggerDelay = 0f;
	public float clearedTriggerDelay = 0f;

	void OnPlayerEnteredRoom()
	{
		if (! enabled)
		{
			return;
		}
		
		if (enterTriggerDelay > 0)
		{
			Invoke ("TriggerSwitchOff", enterTriggerDelay);
		}
		else
		{
			TriggerSwitchOff();
		}
	}
	
	void OnRoomCleared()
	{
		if (! enabled)
		{
			return;
		}
		
		if (clearedTriggerDelay > 0)
		{
			Invoke ("TriggerSwitchOn", clearedTriggerDelay);
		}
		else
		{
			TriggerSwitchOn();
		}
	}
	
	void TriggerSwitchOff()
	{
		var s = GetComponent<Switch>();
		s.TriggerSwitch();
	}
	
	void TriggerSwitchOn()
	{
		var s = GetComponent<Switch>();
		s.TriggerSwitch();
		// Disabling here ends the component's role after the room is cleared.
		enabled = false;
	}
}
