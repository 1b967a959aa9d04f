/*
 * A circuit turning off starts the platform's movement by enabling it, and a circuit turning on
 * freezes the platform by disabling it.
 */
using UnityEngine;

[RequireComponent(typeof(MovingPlatform))]

public class MovingPlatformSwitchEnabler : MonoBehaviour
{
	void OnCircuitTurnedOff()
	{
		MovingPlatform	platform = GetComponent<MovingPlatform>();
		
		platform.enabled = true;
	}
	
	void OnCircuitTurnedOn()
	{
		MovingPlatform	platform = GetComponent<MovingPlatform>();

		platform.enabled = false;
	}	
}
