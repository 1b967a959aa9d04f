using UnityEngine;
using System.Collections;

public class Forcefield : Device
{
	public Color fieldColor;
	public bool forcefieldDoesDamage;
	public AudioSource damageSource;	// the sound the forcefield makes as it deals damage
	public AudioSource onAudioSource;		// the sound the forcefield makes when idle and active
	public AudioSource powerOffAudioSource;		// the sound the forcefield makes as it powers off

	private float fadeInterval;

	public float timeToFadeOver = 1f; // how long it takes for the forcefield to turn on
	public bool enemiesReturnHomeOnContact = true;	// enable enemies to return to their waypoints when they hit the forcefield
	public float contactDamageGiven = 10f;

	public AudioSource powerOnAudioSource;
	private void Awake ()
	{
		base.Awake ();
		fieldColor = renderer.material.GetColor("_TintColor");
	}

	/*
	 * When a Forcefield is "toggled," it actually means a fade in/out of
	 * its alpha value.
	 */
	public override void Toggle()
	{//overridden
		if(!IsOn)
		{
			StartCoroutine(FadeOut());
			PowerDown();
		}
		else
		{
			StartCoroutine(FadeIn());
			StartCoroutine(PowerUp());
		}
	}

	private void OnCollisionEnter (Collision other)
	{
		// make enemies return to their waypoints
		if( enemiesReturnHomeOnContact && other.collider.tag == "Enemy" )
		{
			other.gameObject.SendMessage("OnForcefieldHit");
		}
	}

	private IEnumerator FadeIn ()
	{
		float startTime = Time.time;
		float currTime = 0f;
		float currentAlpha = fieldColor.a;
		float currentIntensity = light.intensity;
		
		// Make the forcefield visible so the fade in will be shown
		renderer.enabled = light.enabled = collider.enabled = IsOn;

		while( currTime <= 1f )
		{
			currTime = (Time.time-startTime) / timeToFadeOver;
			fieldColor.a = Mathf.Lerp( currentAlpha, 1f, currTime );
			light.intensity = Mathf.Lerp( currentIntensity, 1f, currTime );
			renderer.material.SetColor("_TintColor", fieldColor);
			yield return null;
		}
	}
	
	private IEnumerator FadeOut ()
	{
		float startTime = Time.time;
		float currTime = 0f;
		float currentAlpha = fieldColor.a;
		float currentIntensity = light.intensity;
		
		while( currTime <= 1f )
		{
			currTime = (Time.time-startTime) / timeToFadeOver;
			fieldColor.a = Mathf.Lerp( currentAlpha, 0f, currTime );
			light.intensity = Mathf.Lerp( currentIntensity, 0f, currTime );
			renderer.material.SetColor("_TintColor", fieldColor);
			yield return null;
		}
		// Make the forcefield invisible so the player can't see the light and emitter mesh
		renderer.enabled = light.enabled = collider.enabled = IsOn;
	}
	
	protected override void UpdateAppearance()
	{
		// Make the forcefield invisible so the player can't see the light and emitter mesh
		// when the circuit is off.
		renderer.enabled = light.enabled = collider.enabled = IsOn;
		
		float value = IsOn ? 1f : 0f;
		light.intensity = value;
		fieldColor.a = value;
	}

	private IEnumerator PowerUp()
	{
		if(powerOnAudioSource) 
		{
			float powerOnLength = powerOnAudioSource.clip.length;
			
			powerOnAudioSource.Play();
			if( powerOnLength > 0f )
				yield return new WaitForSeconds( powerOnLength );
		}
		
		// This is effectively coming online when the powerOnAudioSource is 0 or null
		if(onAudioSource && IsOn) onAudioSource.Play ();
	}

	private void PowerDown()
	{
		if(onAudioSource) onAudioSource.Stop ();
		
		if(powerOffAudioSource)
		{
			powerOffAudioSource.Play ();
		}
	}
}
