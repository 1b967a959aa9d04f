/*
 * Switch variant that, after the player stays in its trigger for timeToWaitForTrigger seconds,
 * opens a HUD keypad for a three-digit code read from the digits signs. The switch only fires when
 * OnKeypadSequenceCorrect arrives; miniGameInProgress keeps the keypad from reopening on every
 * stay call while it is shown.
 */
using UnityEngine;

public class NurseryKeypad : Switch {
	
	public DigitSign[] digits;
	
	private HUDController hud;
	private bool miniGameInProgress = false;
	private string code;

	protected override void Awake ()
	{
		base.Awake ();
		hud = FindObjectOfType(typeof(HUDController)) as HUDController;
	}
	
	void Start()
	{
		// Joining through "" builds text instead of a sum, so digits 4, 0 and 7 give "407"; digits
		// needs at least three entries.
		code = digits[0].Digit+""+digits[1].Digit+""+digits[2].Digit;
	}
	
	protected override void OnTriggerEnter (Collider other)
	{
		// The entry time is only reset while untriggered, unlike the base switch.
		if( !triggered && other.gameObject.tag == "Player" )
		{
			triggerEnterTime = Time.time;
			if( disarmStartAudioSource )
				disarmStartAudioSource.Play ();
		}
	}
	
	protected override void OnTriggerStay(Collider other)
	{
		if( other.gameObject.tag == "Player" )
		{
			float duration = Time.time-triggerEnterTime;
			if( !miniGameInProgress && !triggered && duration >= timeToWaitForTrigger )
			{
				if( disarmStartAudioSource )
					disarmStartAudioSource.Stop();
				EnableKeypad();
			}
		}
	}
	
	protected override void OnTriggerExit(Collider other) 
	{
		if( other.gameObject.tag == "Player" )
		{
			if( !oneTimeUse )
				triggered = false;
			if( disarmStartAudioSource )
				disarmStartAudioSource.Stop ();
			miniGameInProgress = false;
		}
	}
	
	private void EnableKeypad()
	{
		miniGameInProgress = true;
		hud.ShowKeypad( code, this.gameObject );
	}
	
	private void OnKeypadSequenceCorrect()
	{
		if( !oneTimeUse )
		{
			triggered = false;
		}
		// TriggerSwitch sets triggered again, so the keypad cannot reopen until the player leaves,
		// or ever again when oneTimeUse is set.
		TriggerSwitch();
		miniGameInProgress = false;
		if( disarmCompleteAudioSource )
			disarmCompleteAudioSource.Play();
	}
	
	/// <summary>
	/// A wrong code leaves miniGameInProgress set, so the keypad reopens only after the player
	/// exits and re-enters.
	/// </summary>
	private void OnKeypadSequenceIncorrect()
	{
	}
}
