using UnityEngine;

/// <summary>
/// Trigger colliders must have this attached to them to alert enemies through the AlarmController
/// </summary>
public class AlarmTrigger : MonoBehaviour
{
	public AlarmController.AlertLevel securityLevel = AlarmController.AlertLevel.Low;
	
	/// <summary>
	/// Set to true if this trigger may raise the Alert Level only once
	/// </summary>
	public bool onlyTriggerOnce;
	
	/// <summary>
	/// Private reference to the AlarmController
	/// </summary>
	private AlarmController alarmController;
	private bool triggered;
	
	void Awake()
	{
		alarmController = transform.parent.GetComponent<AlarmController>();
	}
	
	/// <summary>
	/// Actually fires the alarm
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		// raise the alert level if the alarm isn't all the way up already, and we bumped into the Player
		if (other.gameObject.tag == "Player" && !triggered && alarmController.alertLevel < securityLevel) {
			alarmController.Trigger();
			if (onlyTriggerOnce) {
				triggered = true;
			}
		}
	}
}
