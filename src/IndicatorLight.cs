/*
 * The lamp that shows whether a door is locked: OnLock turns its light and its renderer's tint to lockedColor,
 * OnUnlock to unlockedColor. DoorController calls them as the door's state changes.
 */
using UnityEngine;

public class IndicatorLight : MonoBehaviour
{
	public Color lockedColor = Color.red;
	public Color unlockedColor = Color.green;

	public void OnLock()
	{
		Show( lockedColor );
	}

	public void OnUnlock()
	{
		Show( unlockedColor );
	}

	private void Show( Color color )
	{
		if( renderer ) renderer.material.SetColor( "_TintColor", color );
		if( light ) light.color = color;
	}
}
