/*
 * Tweens a UIPanelAlpha value from from to to, restarting at from on each enable.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class TweenPanelAlpha : UITweener 
{
	public UIPanelAlpha uiPanelAlpha;
	public float from;
	public float to;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		Reset();
		
		uiPanelAlpha.alpha = from;
		
		uiPanelAlpha.enabled = true;
	}
	
	protected override void OnUpdate( float factor, bool isFinished )
	{
		// Linear blend: from 0 to 1 at factor 0.25 gives 0.25.
		uiPanelAlpha.alpha = from * (1f - factor) + to * factor;
	}
}
