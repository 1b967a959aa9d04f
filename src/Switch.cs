/*
 * A circuit node the player fires by standing in its trigger for timeToWaitForTrigger seconds. On
 * its own it toggles its circuit; inside a SwitchGroup it flips its own group state and notifies
 * the group, which toggles the circuit once all its switches report on. The triggered flag blocks
 * repeat firing until the player exits, permanently when oneTimeUse is set, and every firing
 * raises the static OnSwitchToggled.
 */
using UnityEngine;

public class Switch : CircuitNode 
{
	public float timeToWaitForTrigger = 2f;
	public AudioSource disarmStartAudioSource;
	public AudioSource disarmCompleteAudioSource;
	public bool oneTimeUse = false;
	public delegate void SwitchHandler(Switch s, bool on);
	public static event SwitchHandler OnSwitchToggled;
	
	private SwitchGroup switchGroup;
	private bool switchStateInGroup;
	private BounceAndRotate bounce;
	
	protected float triggerEnterTime = 0f;
	protected bool triggered = false;

	#region Getters
	/// <summary>
	/// Hides the base IsOn: the switch reads as on when either the circuit or its group state is
	/// on, and a circuit must be paired.
	/// </summary>
	public bool IsOn { get { return circuit.IsOn | switchStateInGroup; } }
	#endregion

	protected virtual void Awake ()
	{
		type = NodeType.Switch;
		bounce = GetComponent<BounceAndRotate>();
	}

	private void Reset()
	{
		stateOn = Color.green;
		stateOff = Color.red;
	}

	/// <summary>
	/// The closing Toggle runs CircuitNode.Toggle, which refreshes appearance for the new pairing.
	/// </summary>
	public void PairSwitch (SwitchGroup switchGroup, Circuit circuit, bool state)
	{
		PairNode(circuit, state);
		this.switchGroup = switchGroup;

		if (state)
			switchGroup.SwitchG += new SwitchGroupHandler(HandleSwitchGroupSwitch);
		else
			switchGroup.SwitchG -= new SwitchGroupHandler(HandleSwitchGroupSwitch);

		Toggle();
	}

	public void TriggerSwitch()
	{
		triggered = true;

		if (switchGroup != null)
		{
			// A grouped switch never toggles the circuit itself; the group decides once every
			// switch is on.
			switchStateInGroup = !switchStateInGroup;
			switchGroup.Notify(this);
			this.UpdateAppearance();
		}
		else
			circuit.Toggle();
		// Reports the state after the change.
		if (OnSwitchToggled != null) OnSwitchToggled(this, IsOn);
	}
	
	private void HandleSwitchGroupSwitch (bool state)
	{
		Toggle();
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		if( other.gameObject.tag == "Player" )
		{
			triggerEnterTime = Time.time;
			if( disarmStartAudioSource && !triggered )
				disarmStartAudioSource.Play();
		}
	}
	
	protected virtual void OnTriggerStay(Collider other)
	{
		if( other.gameObject.tag == "Player" )
		{
			// Counted from the latest entry, so leaving and re-entering restarts the wait.
			float duration = Time.time-triggerEnterTime;
			if( !triggered && duration >= timeToWaitForTrigger)
			{
				if( disarmCompleteAudioSource )
					disarmCompleteAudioSource.Play();
				
				if( disarmStartAudioSource )
					disarmStartAudioSource.Stop();
				
				TriggerSwitch();
			}
		}
	}
	
	protected virtual void OnTriggerExit(Collider other) 
	{
		if( other.gameObject.tag == "Player" )
		{
			if( !oneTimeUse )
				triggered = false;
			
			if( disarmStartAudioSource )
				disarmStartAudioSource.Stop();
		}
	}
	
	protected override void UpdateAppearance()
	{
		if(renderer) renderer.material.SetColor ("_TintColor", IsOn ? stateOff : stateOn);
		if(light) light.color = IsOn ? stateOff : stateOn;
		
		// BounceAndRotate is optional and only follows the on state when present.
		if( bounce )
		{
			bounce.Toggle( IsOn );
		}
	}
}
