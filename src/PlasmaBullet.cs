/*
 * RealBullet variant that plays hitClip only when it is set. Before the base destruction, it hides
 * its first child and that child's first child, so both must exist.
 */
using UnityEngine;

public class PlasmaBullet : RealBullet {

  public AudioClip hitClip;

  protected override void PlayAudio (Vector3 whereAt) {
    if (hitClip != null) {
      AudioSource.PlayClipAtPoint (hitClip, whereAt, hitSoundVolume);
    }
  }

  protected override void DestroySelf (bool wait) {
    Transform fx = transform.GetChild (0);
    fx.gameObject.SetActive (false);
    fx.GetChild (0).gameObject.SetActive (false);
    base.DestroySelf (wait);
  }

}
