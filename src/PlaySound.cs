/*
 * Plays its sound when signalled: Stats sends OnSignal to the armor sound when armor takes a hit, and a
 * SignalSender receiver can name it too. The sound plays on the audio source (this object's if none is set),
 * or at this object's position when there is no source.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
	public AudioSource audioSource;
	public AudioClip sound;

	void Awake()
	{
		if( !audioSource )
		{
			audioSource = audio;
		}
	}

	void OnSignal()
	{
		if( audioSource )
		{
			if( sound )
			{
				audioSource.clip = sound;
			}
			audioSource.Play();
		}
		else if( sound )
		{
			AudioSource.PlayClipAtPoint( sound, transform.position );
		}
	}
}
