using System;
using System.Collections;

public abstract class AnalyticsFacilitator {
	public abstract bool Initialize(Hashtable config);
	
	public abstract void Enable(bool enable);
	
	public enum EventClass {
		// these numbers are easily abusable, ie if 123456 is passed, is the call to the
		// logging a General or a TimedStart event? Luckily, the most general events are
		// logged (so far). If this changes, the API may benefit from breaking out each 
		// event class into its own abstract function.
		General,
		TimedStart,
		TimedEnd,
		UserIdentifier,
		Error
	}

	public void LogEvent(string marker) {
		CommitLoggedEvent(EventClass.General, marker, null);
	}

	public void LogTimedStartEvent(string marker) {
		CommitLoggedEvent(EventClass.TimedStart, marker, null);
	}

	public void LogEvent(string marker, Hashtable data) {
		CommitLoggedEvent(EventClass.General, marker, data);
	}

	public void LogTimedStartEvent(string marker, Hashtable data) {
		CommitLoggedEvent(EventClass.TimedStart, marker, data);
	}

	public void LogTimedEndEvent(string marker) {
		CommitLoggedEvent(EventClass.TimedEnd, marker, null);
	}

	public void LogTimedEndEvent(string marker, Hashtable data) {
		CommitLoggedEvent(EventClass.TimedEnd, marker, data);
	}

	public void LogError(string name, string message, Exception e) {
		Hashtable data = new Hashtable();
		data["message"] = message;
		data["exception"] = e;

		CommitLoggedEvent(EventClass.Error, name, data);
	}

	public void LogUserIdentifier(string identifier) {
		CommitLoggedEvent(EventClass.UserIdentifier, identifier, null);
	}

	public abstract void CommitLoggedEvent(EventClass eventClass, string marker, Hashtable data);

	protected AnalyticsFacilitator() {
	}

	protected static AnalyticsFacilitator facilitator;

	public static AnalyticsFacilitator instance {
		get {
			return facilitator;
		}
	}
}
