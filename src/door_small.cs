/*
 * Toggles a small door on each trigger enter and exit, playing the open or close clip and
 * recording the state, which Start resets to closed.
 */
using UnityEngine;

public class door_small : MonoBehaviour {
	
	public State state;
	
	public enum State {
		
		open, close
	}
	
	void Start () {
		
		state = State.close;
	}
	
	public void OnTriggerEnter() {
		
		if(state == State.close) {
			
			Open();
		}
		else {
			
			Close();
		}
	}
	
	public void OnTriggerExit() {
		
		if(state == State.open) {
			
			Close();
		}
		else {
			
			Open();
		}
	}
	
	void Open() {
		
		animation.Play("door_small_open");
		state = State.open;
		
	}
	
	void Close() {
		
		animation.Play("door_small_close");
		state = State.close;
	}
}
