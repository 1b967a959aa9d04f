/*
 * On OnSignal, moves the object to the checkpoint's position and rotation. It then revives every
 * Stats in the scene and refills its health.
 */
using UnityEngine;

public class SpawnAtCheckpoint : MonoBehaviour {
	public Transform checkpoint;
	void OnSignal()
	{
		transform.position = checkpoint.position;
		transform.rotation = checkpoint.rotation;
		ResetHealthOnAll();
	}
	
	public static void ResetHealthOnAll()
	{
		Stats[] all = FindObjectsOfType(typeof(Stats)) as Stats[];
		
		foreach (Stats stats in all)
		{
			stats.isDead = false;
			stats.health = stats.maxHealth;
		}
	}
}
