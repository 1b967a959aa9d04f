/*
 * Sends an analytics event for this game object from the Unity lifecycle callback that `when`
 * selects, through the shared AnalyticsFacilitator instance fetched in Awake. A Standard event is
 * logged once. A Timed event logs its start from `when` and its end from `whenTimedEnd`. Pairs
 * added with SetData go with the event; if there are none, only the marker is sent.
 */
using UnityEngine;
using System.Collections;

public class AnalyticEvent : MonoBehaviour {
	public enum AnalyticEventType { 
		Standard, 
		Timed
	}

	// timed events lack the ability to finish at a user-defined time, we'll have to account
	// for that when analyzing the data. the game my crash, but if the timed event begins (and
	// never end), we ought to be able to capture that event.
	public enum AnalyticEventWhen { 
		Start, // analytics system may not be available yet
		Awake, OnEnable, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause 
	}

	public enum AnalyticEventWhenEnd {
		OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause
	}

	public string marker;
	
	public AnalyticEventWhen when = AnalyticEventWhen.Awake;
	public AnalyticEventWhenEnd whenTimedEnd = AnalyticEventWhenEnd.OnDestroy;
	public AnalyticEventType type = AnalyticEventType.Standard;

	private AnalyticsFacilitator facilitator; 
	private Hashtable data;

	/// <summary>
	/// A repeated key overwrites the earlier value. The table is created on first use, so an object
	/// that never calls this sends only its marker. Data must be set before the chosen callback
	/// fires to be included.
	/// </summary>
	public void SetData(string key, string value) {
		if (data == null) {
			data = new Hashtable(4); // randomly selected... why not? :)
		}

		if (data.ContainsKey(key)) {
			data[key] = value;
		} else {
			data.Add(key, value);
		}
	}

	private void Awake() {
		// Fetched here because Unity runs Awake before OnEnable and Start, so every later callback
		// sees it. If it is null, each Log method below returns without doing anything.
		facilitator = AnalyticsFacilitator.instance;
		if (facilitator == null) {
			Debug.LogWarning("no analytics facilitator located; analytics will not be processed");
		}

		if (when == AnalyticEventWhen.Awake) {
			LogEvent();
		}
	}

	private void Start() {
		if (when == AnalyticEventWhen.Start) {
			LogEvent();
		}
	}

	private void OnEnable() {
		if (when == AnalyticEventWhen.OnEnable) {
			LogEvent();
		}
	}
	
	/// <summary>
	/// Because of the else-if, a callback that matches `when` logs only the start. If `when` and
	/// `whenTimedEnd` name the same callback, that callback never sends the end.
	/// </summary>
	private void OnDisable() {
		if (when == AnalyticEventWhen.OnDisable) {
			LogEvent();
		} else if (whenTimedEnd == AnalyticEventWhenEnd.OnDisable) {
			LogEndTimedEvent();
		}
	}

	private void OnApplicationQuit() {
		if (when == AnalyticEventWhen.OnApplicationQuit) {
			LogEvent();
		} else if (whenTimedEnd == AnalyticEventWhenEnd.OnApplicationQuit) {
			LogEndTimedEvent();
		}
	}

	private void OnDestroy() {
		if (when == AnalyticEventWhen.OnDestroy) {
			LogEvent();
		} else if (whenTimedEnd == AnalyticEventWhenEnd.OnDestroy) {
			LogEndTimedEvent();
		}
	}

	private void OnApplicationPause() {
		if (when == AnalyticEventWhen.OnApplicationPause) {
			LogEvent();
		} else if (whenTimedEnd == AnalyticEventWhenEnd.OnApplicationPause) {
			LogEndTimedEvent();
		}
	}

	private void LogEvent() {
		if (facilitator == null) {
			return;
		}

		switch (type) {
			case AnalyticEventType.Standard:
				if (data == null) {
					facilitator.LogEvent(marker);
				} else {
					facilitator.LogEvent(marker, data);
				}
			break;

			case AnalyticEventType.Timed:
				if (data == null) {
					facilitator.LogTimedStartEvent(marker);
				} else {
					facilitator.LogTimedStartEvent(marker, data);
				}
			break;
		}
	}

	private void LogEndTimedEvent() {
		if (facilitator == null) {
			return;
		}

		// Only Timed events have an end, so for a Standard event this does nothing even when its
		// callback matches.
		if (type == AnalyticEventType.Timed) {
			if (data == null) {
				facilitator.LogTimedEndEvent(marker);
			} else {
				facilitator.LogTimedEndEvent(marker, data);
			}
		}

	}
}
