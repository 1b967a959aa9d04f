/*
 * Resets the color tween on both enable and disable, so each enable plays it again from the start.
 */
using UnityEngine;

public class TweenColorAutoReset : TweenColor
{
	protected override void OnEnable()
	{
		base.OnEnable();
		
		Reset();
	}
	
	private void OnDisable()
	{
		Reset();	
	}
}
