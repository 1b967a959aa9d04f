// Stands in for NGUI 2.x (NGUITools): the helpers the scripts call.
using UnityEngine;

public static class NGUITools
{
	// plays the clip once on the main camera's audio source (added if missing)
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null) return null;
		Camera cam = Camera.main;
		if (cam == null) cam = Object.FindObjectOfType(typeof(Camera)) as Camera;
		if (cam == null) return null;
		AudioSource source = cam.audio;
		if (source == null) source = cam.gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}

	// a whole number from min to max, both included
	public static int RandomRange(int min, int max)
	{
		if (min >= max) return min;
		return Random.Range(min, max + 1);
	}
}
