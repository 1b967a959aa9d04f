using UnityEngine;

public class AlarmController : MonoBehaviour 
{
	/// <summary>
	/// The different alert levels for the alarm
	/// </summary>
	public enum AlertLevel
	{
		None,
		Low,
		Medium,
		High
	}
	public AlertLevel alertLevel;
	
	/// <summary>
	/// Delegate handler for the alarm triggering event that notifies interested parties of the new Alarm Level
	/// </summary>
	/// <param name="alertLevel">The new alert level</param>
	public delegate void NotifyEnemies(AlertLevel alertLevel);
	public event NotifyEnemies HandleNotifyEnemies;
	
	private float alarmTriggerTime;
	
	/// <summary>
	/// The length of time the alarm lasts before decreasing by a level
	/// </summary>
	public float alarmDecayTime = 10f;
	
	private int alertLevelTimeRemaining;
	
	void Awake()
	{
		// disable this Update() method until an alarm is started
		enabled = false;
	}
	
	void Update()
	{
		alertLevelTimeRemaining = Mathf.CeilToInt(alarmTriggerTime + alarmDecayTime * (int)alertLevel - Time.time);
		print(alertLevelTimeRemaining);
		if (alertLevelTimeRemaining == 0) {
			DecreaseLevel();
		}
	}
	
	/// <summary>
	/// Start the alarm
	/// </summary>
	public void Trigger()
	{
		if (alertLevel < AlertLevel.High) {
			ElevateLevel();
		}
		
		Debug.Log("Current Alert Level is " + alertLevel + ".");
	}
	
	/// <summary>
	/// Elevates the level of the Alarm by one
	/// </summary>
	private void ElevateLevel()
	{
		alertLevel += 1;
		
		// log time if this is the first alarm trigger
		if (alarmTriggerTime == 0) {
			alarmTriggerTime = Time.time;
		}
		
		// signal enemies about the change in the alarm
		if (HandleNotifyEnemies != null) {
			HandleNotifyEnemies(alertLevel);
		}
		
		// start alarm timer if it's not already started
		if (!enabled) {
			enabled = true;
		}
	}
	
	/// <summary>
	/// Decrease the level of the Alarm by one and resets the alarm timer
	/// </summary>
	private void DecreaseLevel()
	{
		if (alertLevel == AlertLevel.None) {
			Debug.LogWarning("Attempting to decrease Alert Level when already at None!");
			return;
		}
		
		alertLevel -= 1;
		
		if (HandleNotifyEnemies != null) {
			HandleNotifyEnemies(alertLevel);
		}
		
		if (alertLevel == AlertLevel.None) {
			CancelAlarm();
		} else {
			// reset the time the alarm was last triggered if it's not cancelled
			alarmTriggerTime = Time.time;
		}
	}
	
	/// <summary>
	/// Cancels the alarm, resetting the time it was last triggered back to default
	/// </summary>
	public void CancelAlarm()
	{
		Debug.Log("Alarm Canceled");
		alarmTriggerTime = 0;
		enabled = false;
	}
}
