/*
 * Shows one sprite name per state on a target UISprite; SetState switches the sprite while keeping
 * the original scale.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Custom/UI/Multi-State Button")]
[ExecuteInEditMode]
public class UIMultiStateButton : MonoBehaviour
{
	public UISprite target;
	public int defaultState = 0;
	public string[] spriteNames;
	private int currentState;
	private Vector3 targetScale;

	protected virtual void Awake()
	{
		if( target == null )
		{
			target = GetComponentInChildren<UISprite>();
		}

		// Scale is captured once so it can be restored after MakePixelPerfect resizes the sprite.
		targetScale = target.transform.localScale;
		currentState = defaultState;
	}
	
	void OnEnable()
	{
		if( target != null )
		{
			// On enable it shows the current state, which starts as defaultState and so must index
			// spriteNames.
			target.spriteName = spriteNames[ currentState ];
		}
	}
	
	public virtual void SetState(int state)
	{
		// A state past the end of spriteNames is ignored and the current sprite is kept.
		if (state < spriteNames.Length)
		{
			currentState = state;
			target.spriteName = spriteNames[currentState];
			target.MakePixelPerfect();
			target.transform.localScale = targetScale;
		}
	}
	
	public int GetState()
	{
		return currentState;
	}
}
