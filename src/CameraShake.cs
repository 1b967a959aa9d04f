/*
 * Shakes this object's local position for shakeTime seconds, scaled by the requested magnitude. A
 * new shake request is dropped while a shake is running. The positional overload shakes only when
 * the source is within distanceSensitivity.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour
{
    public float shakeTime = 0f;
    public float shakeDistance = 0f;
    public float distanceSensitivity = 10f;
	bool isShaking = false;
	
	public void ShakeNow()
	{
		if (isShaking)
		{
			return;	
		}
		
		StartCoroutine(Shake(1f));
	}
	
	public void ShakeNow(Vector3 sourcePosition)
	{
		if (isShaking)
		{
			return;
		}
		
		if (Vector3.Distance(sourcePosition, transform.position) <= distanceSensitivity)
		{
			StartCoroutine(Shake(1f));
		}
	}
	
	public void ShakeNowScaled(float magnitudeScale)
	{
		if (isShaking)
		{
			return;
		}
		
		StartCoroutine(Shake(magnitudeScale));
	}
	
	private IEnumerator Shake(float scale)
	{
		isShaking = true;
		float startTime = Time.time;
		// The duration is shakeTime*scale; for example, 0.5 with scale 2 runs for 1 s.
		while (Time.time < (startTime + shakeTime * scale))
		{
			// Each frame adds a random offset on top of the previous frame's position.
			transform.localPosition += Random.insideUnitSphere * (shakeDistance*scale);
			yield return null;
		}
		
		isShaking = false;
	}
}
