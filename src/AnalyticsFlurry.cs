/*
 * Sends analytics events to Flurry through the FlurryAndroid calls on devices, and writes them to
 * the Unity log instead when running in the editor. Initialize registers this object as
 * AnalyticsFacilitator.facilitator, starts a session outside the editor and sets the static
 * initialized flag. CommitLoggedEvent drops events until then, and also while Enable(false) has
 * cleared the static enabled flag. Event data arrives as a Hashtable and is copied into a reused
 * string dictionary before it reaches Flurry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsFlurry : AnalyticsFacilitator {

	
	private const string PREFS_KEY = "analytics-preference";
	
	private static bool initialized = false;

	/// <summary>
	/// Shared by every HashtableToDictionary call, so each event with data overwrites the contents
	/// the previous event was given.
	/// </summary>
	private Dictionary<string, string> dataDict = new Dictionary<string, string>(16);
	
	private static bool enabled = true;

	public override bool Initialize(Hashtable config) {
		// Resets the static flag, so an Enable(false) made before Initialize is undone here.
		enabled = true;
		AnalyticsFacilitator.facilitator = this;
		if (enabled && !Application.isEditor) {
			FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY");
			if (Debug.isDebugBuild) {
				Debug.Log("Flurry started");
				FlurryAndroid.setLogEnabled(true);
			}
		}
		
		initialized = true;
		return true;
	}
	
	public override void  Enable(bool enable) {
		enabled = enable;
	}
	
	public override void  CommitLoggedEvent(AnalyticsFacilitator.EventClass eventClass, string marker, Hashtable data) {
		if (!enabled || !initialized) {
			return;
		}

		if (Application.isEditor) {
			if (data == null) {
				Debug.Log ("<Analytics> " + eventClass + ": " + marker);
			} else {
				string output = string.Empty;
				// Builds text such as "level->3 score->50 " for the log line; each key is cast to
				// string.
				foreach (string key in data.Keys) {
					output = output + key + "->" + data[key] + " ";
				}
				Debug.Log ("<Analytics> " + eventClass + ": " + marker + " (" + output + ")");
			}
		} else {
			// There is no default case, so on devices any event class not listed below is ignored.
			switch (eventClass) {
				case EventClass.General:
					if (data == null) {
						FlurryAndroid.logEvent(marker, false);
					} else {
						FlurryAndroid.logEvent(marker, HashtableToDictionary(data), false);
					}
					break;
				case EventClass.TimedStart:
					if (data == null) {
						FlurryAndroid.logEvent(marker, true);	
					} else {
						FlurryAndroid.logEvent(marker, HashtableToDictionary(data), true);
					}
					break;
				case EventClass.TimedEnd:
					FlurryAndroid.endTimedEvent(marker);
					break;
				case EventClass.UserIdentifier:
					FlurryAndroid.setUserID(marker);
					break;
				case EventClass.Error:
					// Only the "message" entry of the data is passed; with null data the message
					// is null.
					FlurryAndroid.onError(marker, data != null ? (string) data["message"] : null, "unknown");
					break;
			}
		}
	}

	/// <summary>
	/// Clears and refills the shared dictionary, converting each value with ToString, and returns
	/// that same instance rather than a copy.
	/// </summary>
	private Dictionary<string, string> HashtableToDictionary(Hashtable data){
		dataDict.Clear();
		foreach (string key in data.Keys) {
			dataDict[key] = data[key].ToString();
		}
		return dataDict;
	}

	/// <summary>
	/// Flattens the table into alternating key and value entries, so {a:"1", b:"2"} becomes
	/// ["a","1","b","2"] in the Hashtable's enumeration order; each value is cast to string.
	/// </summary>
	private static string[] HashToArray(Hashtable hash) {
		string[] output = new string[hash.Keys.Count * 2];
		int index = 0;
		foreach (string key in hash.Keys) {
			output[index++] = key;
			output[index++] = (string) hash[key];
		}
		return output;
	}
}
