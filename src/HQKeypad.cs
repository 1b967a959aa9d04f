using UnityEngine;

public class HQKeypad : Switch 
{
	private const string KEY = "door-headquarters";
	
	public CodeHQ codeHQ;

	private HUDController hud;
	
	private bool miniGameInProgress;
	private string code;
	
	protected override void Awake()
	{
		base.Awake();
	
		hud = FindObjectOfType(typeof(HUDController)) as HUDController;
	}
	
	private void Start()
	{
		bool alreadyDisarmed;
		DataManager dM = DataManager.instance;

		if( dM )
		{
			alreadyDisarmed = dM.GetInt( KEY, 0 ) > 0;
		}
		else
		{	
			alreadyDisarmed = PlayerPrefs.GetInt( KEY, 0 ) > 0;
		}
		
		// We've already disarmed this lock so no need to ask again.
		if( alreadyDisarmed )
		{
			gameObject.SetActive(false);
		}
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		// Player has entered the switch zone
		if(triggered == false && other.gameObject.tag == "Player") 
		{
			triggerEnterTime = Time.time;
			
			if(disarmStartAudioSource)
			{
				disarmStartAudioSource.Play();
			}
		}
	}
	
	protected override void OnTriggerStay(Collider other)
	{
		// Waiting for player to arm switch
		if(other.gameObject.tag == "Player")
		{
			float elapsedTime = Time.time - triggerEnterTime;
			if(miniGameInProgress == false && triggered == false && elapsedTime >= timeToWaitForTrigger)
			{
				if(disarmStartAudioSource)
				{
					disarmStartAudioSource.Stop();
				}
			
				EnableKeypad();
			}
		}
	}
	
	protected override void OnTriggerExit(Collider other)
	{
		// Player has left the arming zone without completing sequence
		if(other.gameObject.tag == "Player")
		{
			if(disarmStartAudioSource)
			{
				disarmStartAudioSource.Stop();
			}
			
			miniGameInProgress = false;
		}
	}
	
	private void EnableKeypad()
	{
		// build sequence by splitting the comma separated code
		string[] splitCode = codeHQ.Code.Split(",".ToCharArray());
		code = string.Format( "{0}{1}{2}", splitCode[0], splitCode[1], splitCode[2] );
		
		miniGameInProgress = true;
		hud.ShowKeypad( code, gameObject );
	}
	
	// listen for callback from keypad
	private void OnKeypadSequenceCorrect()
	{
		if( !oneTimeUse ) 
		{
			triggered = false;
		}
		
		TriggerSwitch();
		
		miniGameInProgress = false;
		
		if(disarmCompleteAudioSource)
		{
			disarmCompleteAudioSource.Play();
		}
		
		DataManager dM = DataManager.instance;
		if( dM )
		{
			dM.SetInt( KEY, 1 );
		}
		else
		{	
			PlayerPrefs.SetInt( KEY, 1 );
		}
		
		PlayerPrefs.Save();
		
		HUDController hud = HUDController.Instance;
		if(hud)
		{
			hud.Splat("HQ ACCESS ELEVATED", 3f, false);
		}
	}
	
	// listen for callback from keypad
	private void OnKeypadSequenceIncorrect()
	{
	}
}
