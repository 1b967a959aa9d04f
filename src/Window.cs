/*
 * Toggles a window between open and closed on every trigger enter and exit, playing the matching
 * clip; the state starts closed whatever the Inspector says.
 */
using UnityEngine;

public class Window : MonoBehaviour {
	
	public State state;
	
	public enum State {
		
		open, close
	}
	
	void Start() {
		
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
		
		animation.Play("Window - open");
		state = State.open;
	}
	
	void Close() {
		
		animation.Play("Window - close");
		state = State.close;
	}
}
