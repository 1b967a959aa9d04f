/*
 * Runs a sliding door that opens while Player- or Enemy-tagged colliders are inside its trigger
 * and closes when the last one leaves. It counts occupants in cnt. It tags each occupant with a
 * DoorToken so a disabled occupant also lowers the count. Locking through IsLocked or a circuit
 * closes the door and updates the indicator light. Unlocking is skipped when neverAllowUnlock is
 * set.
 */
using UnityEngine;
using System.Collections;

public class DoorController : Device
{
	public enum DoorState { Closed, Open, Locked }
	public DoorState initialState = DoorState.Closed;
	public bool opensDuringAlarm = false;
	
	public AudioSource openAudio;
	public AudioSource closeAudio;
	public AudioSource lockAudio;
	public AudioSource unlockAudio;
	
	public IndicatorLight indicatorLight;
	
	public bool neverAllowUnlock = false;
	
	DoorState doorState = DoorState.Closed;
	/// <summary>
	/// Counts tagged colliders inside the trigger. Both an exit and a disabled DoorToken decrement
	/// it, and the door closes when it reaches 0.
	/// </summary>
	int cnt = 0;

    public float openSpeed = 0.15f;

    string animationName = "Door_Large_Open";
	
	// Use this for initialization
	void Start ()
	{
		// The initial state sets the indicator light; an Open initial state also plays the open
		// animation.
		doorState = initialState;
		switch (doorState)
		{
			case DoorState.Locked:
				if (indicatorLight)
				{
					indicatorLight.OnLock();
				}
				break;
			
			case DoorState.Open:
				if (indicatorLight)
				{
					indicatorLight.OnUnlock();
				}
				OpenDoor();
				break;
			
			case DoorState.Closed:
				if (indicatorLight)
				{
					indicatorLight.OnUnlock();
				}
				break;
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player" || collider.tag == "Enemy")
		{
			++cnt;
			var doorToken = collider.gameObject.GetComponent<DoorToken>();
			if (!doorToken)
			{
				// Each tagged occupant gets a token pointing at this door, so its OnDisable can
				// send OnDoorTokenDisabled back here.
				doorToken = collider.gameObject.AddComponent<DoorToken>();
			}
			doorToken.door = gameObject;
			
			// The count is updated even when the door is locked or already open, so later exits
			// stay balanced.
			if (IsLocked || !IsClosed)
			{
				return;
			}
			OpenDoor();
		}
	}
	
	void OnTriggerExit(Collider collider)
	{
		// the player will parent doortokens of himself and his items
		// this is required when items are destroyed, so that
		// the doorcontroller will close again
		// (items always disable/destroy themselves)
		// a disabling token will reduce counter
		if (collider.tag == "Player" || collider.tag == "Enemy")
		{
			--cnt;
			var doorToken = collider.gameObject.GetComponent<DoorToken>();
			if (doorToken)
			{
				doorToken.door = null;
			}
			
			if (IsLocked || IsClosed)
			{
				return;
			}
			
			// a normal exit from trigger collider
			if (cnt == 0)
			{
				CloseDoor();
			}
		}
	}

	void OnDoorTokenDisabled()
	{
		--cnt;
			
		if (IsLocked || IsClosed)
		{
			return;
		}
		
		// a disabling event
		if (cnt == 0)
		{
			CloseDoor();
		}
	}
	
	public void OpenDoor()
	{
		if (openAudio)
		{
			openAudio.Play();
		}

        // Resetting to time 0 at openSpeed plays the open animation forward from the start.
        animation.Stop();
        animation[animationName].normalizedTime = 0f;
        animation[animationName].speed = openSpeed;
        animation.Play(animationName); 
				
		doorState = DoorState.Open;
	}
	
	public void CloseDoor()
	{
		if (closeAudio)
		{
			closeAudio.Play();
		}

        // Closing plays the same clip backwards from 80% of its length.
        animation[animationName].normalizedTime = 0.8f; 
        animation[animationName].speed = -openSpeed;
        animation.Play(animationName);
		
		doorState = DoorState.Closed;
	}
	
	IEnumerator PlayLockAudio(float delay)
	{
		yield return new WaitForSeconds(delay);
		lockAudio.Play();
	}
	
	bool IsClosed
	{
		get
		{
			return DoorState.Closed == doorState;
		}
	}
	
	bool IsOpen
	{
		get
		{
			return DoorState.Open == doorState;
		}
	}
	
	public bool IsLocked
	{
		get
		{
			return DoorState.Locked == doorState;
		}
		set
		{
			if (value)
			{
				// Locking an open door closes it first and delays the lock sound by 1 s; a door
				// that is not open plays the lock sound at once.
				if (doorState == DoorState.Open)
				{
					if (lockAudio)
					{
						StartCoroutine(PlayLockAudio(1f));
					}
					CloseDoor();
				}
				else
				{
					if (lockAudio)
					{
						lockAudio.Play();					
					}
				}
				doorState = DoorState.Locked;
				UpdateAppearance();
			}
			else
			{
				// When neverAllowUnlock is set, the unlock request is ignored and the state stays
				// Locked.
				if (! neverAllowUnlock)
				{
					if (unlockAudio)
					{
						unlockAudio.Play();
					}
					doorState = DoorState.Closed;
					UpdateAppearance();
				}
			}
		}
	}
	
	protected override void UpdateAppearance()
	{
		if (indicatorLight)
		{
			if (doorState == DoorState.Locked)
			{
				indicatorLight.OnLock();		
			}
			else
			{
				indicatorLight.OnUnlock();
			}
		}
	}
	
	/// <summary>
	/// A circuit turning on always locks the door, closing it first if it is open.
	/// </summary>
	void OnCircuitTurnedOn()
	{
		if (doorState == DoorState.Open)
		{
			CloseDoor();
		}
		
		doorState = DoorState.Locked;
		UpdateAppearance();
	}
	
	void OnCircuitTurnedOff()
	{
		if (! neverAllowUnlock)
		{
			doorState = DoorState.Closed;
			UpdateAppearance();
		}
	}
}
