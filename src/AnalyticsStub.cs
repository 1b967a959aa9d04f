/*
 * Placeholder analytics backend that registers itself as AnalyticsFacilitator.facilitator and,
 * while enabled, only logs the event class and marker in the editor, ignoring the data.
 */
using System.Collections;
using UnityEngine;

public class AnalyticsStub : AnalyticsFacilitator {

	private bool enabled = true;
	
	public override bool Initialize(Hashtable config) {
		AnalyticsFacilitator.facilitator = this;
		return true;
	}
	
	public override void  Enable(bool enable) {
		enabled = enable;
	}
	
	public override void  CommitLoggedEvent(AnalyticsFacilitator.EventClass eventClass, string marker, Hashtable data) {
		if (!enabled) { return; }
		
		if (Application.isEditor) {
			Debug.Log ("<Analytics> " + eventClass + ": " + marker);
		}
	}
}
