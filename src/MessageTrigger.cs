/*
 * Sends the `message` string to each listener when another collider enters, stays in or leaves
 * this trigger, as chosen by the flags. Each send uses one of `life` uses. `Awake` forces the
 * attached collider to be a trigger.
 */
using UnityEngine;

public class MessageTrigger : MonoBehaviour {
	
	public GameObject[] listeners;
	public string message;
	public bool sendOnEnter = true, sendOnStay, sendOnExit;
	public int life = 1;
	
	private int lives;
	
	void Awake () 
	{
		lives = life;
		if (collider == null) 
		{ 
			Debug.LogError("message trigger has no collider"); 
			return;
		}
		collider.isTrigger = true;
	}
	void OnTriggerEnter (Collider collider)
	{
		if (sendOnEnter)
		{
			MessageAll();
		}
	}
	void OnTriggerStay (Collider collider)
	{
		if (sendOnStay)
		{
			MessageAll();
		}
	}	
	void OnTriggerExit (Collider collider)
	{
		if (sendOnExit)
		{
			MessageAll();
		}
	}

	void MessageAll () 
	{
		foreach(GameObject obj in listeners)
		{
			obj.SendMessage(message ,SendMessageOptions.DontRequireReceiver);
		}
		lives--;
		// With `life` 1 the collider turns off after the first send. With `life` 0 or less the
		// count goes negative, never equals 0, and the trigger is never disabled.
		if (lives == 0) collider.enabled = false;
	}
	
}
