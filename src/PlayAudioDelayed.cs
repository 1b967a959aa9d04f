/*
 * Plays the required AudioSource through Now, which is called directly or, with playOnAwake, after
 * delay seconds.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class PlayAudioDelayed : MonoBehaviour {
  public bool playOnAwake = false;
  public float delay = 0f;

  void Awake () {
    if (playOnAwake) {
      Invoke ("Now", delay);
    }
  }
  
  public void Now () {
    audio.Play ();
  }
}
