/*
 * Drives every emitter in levelUpEffects. In oneShot mode each emitter emits particlesToEmit at
 * once. Otherwise a coroutine turns continuous emission on for emitOverTime seconds and then off.
 */
using UnityEngine;
using System.Collections;

public class ParticleEffectsController : MonoBehaviour {
  public ParticleEmitter[] levelUpEffects;
	public bool oneShot = false;
	public float emitOverTime = 0f;
	public int particlesToEmit = 0;
	
	public void EmitParticles () {
		if (oneShot) {
			foreach (ParticleEmitter fx in levelUpEffects) {
				fx.Emit (particlesToEmit);
			}
		} else {
			StartCoroutine (EmitOverTime());
		}
	}
	
	private IEnumerator EmitOverTime () {
		foreach (ParticleEmitter fx in levelUpEffects) {
			fx.emit = true;
		}
		yield return new WaitForSeconds (emitOverTime);
		foreach (ParticleEmitter fx in levelUpEffects) {
			fx.emit = false;
		}
	}
}
