/*
 * Opens a large door when something enters its trigger and closes it on exit; a door set open in
 * the Inspector plays its open clip at Start.
 */
using UnityEngine;

public class door_large : MonoBehaviour { 
	
	public State state;
	public bool opensDuringAlarm;
	
	public enum State {
		
		close, open
	}
	
	void Start () {
		
		if(IsOpen) {
			
			Open();
		}
	}
	
	public void OnTriggerEnter() {
		
		Open();
	}
	
	public void OnTriggerExit() {
		
		Close();
	}
	
	void Open() {
		
		animation.Play("Door_Large_Open");
		state = State.open;
		
	}
	
	void Close() {
		
		animation.Play("door_large_close");
		state = State.close;
	}
		
	
	bool IsOpen {
		
		get {
			return State.open == this.state;
		}
	}
}
