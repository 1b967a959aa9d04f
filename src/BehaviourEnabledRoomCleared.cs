/*
 * Keeps every behaviour in the list disabled from Awake until OnRoomCleared is called, which
 * enables them all.
 */
using UnityEngine;

public class BehaviourEnabledRoomCleared : MonoBehaviour
{
	public Behaviour[] behaviours;
	
	void Awake()
	{
		foreach (var behaviour in behaviours)
		{
			behaviour.enabled = false;
		}
	}
	void OnRoomCleared()
	{
		foreach (var behaviour in behaviours)
		{
			behaviour.enabled = true;
		}
	}
}
