/*
 * Destroys its GameObject once the required AudioSource stops playing, polling each frame.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ObjectDestroyWhenAudioDone : MonoBehaviour {
	void Start () {
		StartCoroutine(MonitorAudioSource());
	}
	
	IEnumerator MonitorAudioSource()
	{
		while( audio.isPlaying )
			yield return null;
		
		Destroy(this.gameObject);
	}
}
