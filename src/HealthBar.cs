/*
 * Draws a floating health bar above the object with OnGUI, and the bar's width follows the health
 * fraction. The component starts disabled, so nothing is drawn until ShotByPlayer enables it while
 * health is positive. Update turns it off again when health is at zero or back at full, and
 * OnKilled turns it off outright.
 */
using UnityEngine;

[RequireComponent (typeof (Stats))]
public class HealthBar : MonoBehaviour
{
	public GUIStyle style;
	
	public float timeToDisplayBeforeDecay = 5.0f;
	public const float valueToDecayBy = 0.025f;
	
	public bool useCustomHeightOffset = false;
	public float customHeightOffset;
	
	float healthBarLength = 100.0f;
	float healthBarHeight = 16.0f;
	
	// internal
	
	Vector3 screenPosition;
	Vector3 worldPosition;
	
	Camera mainCamera;
	Stats stats;
	Transform me;
	float heightAdjustment = 0.0f;
	float healthBarHeightScaler;
	
	Rect healthBarRect;
	
	int screenHeight;
	int horizontalBorderOffset = 0;
	
	void Awake()
	{
		useGUILayout = false;
		
		// The bar is anchored above the object's position, either by the custom offset or by the
		// collider's full height.
		if(useCustomHeightOffset)
			heightAdjustment = customHeightOffset;
		else
			heightAdjustment = collider.bounds.extents.y * 2.0f;
		
		screenHeight = Screen.height;
		
		stats = GetComponent<Stats>();
		mainCamera = Camera.mainCamera;
		me = transform;
		
		// When the resolution height is below 640 pixels the bar height is halved, so 16 becomes
		// 8.
		healthBarHeightScaler = Screen.currentResolution.height >= 640 ? 1.0f : 0.5f;
		healthBarHeight *= healthBarHeightScaler;
		
		healthBarRect = new Rect();
		
		horizontalBorderOffset = style.border.right + style.border.left;
		
		enabled = false;
	}
	
	void Update()
	{
		if(stats.health <= 0.0f || Mathf.Approximately(stats.health, stats.maxHealth)) {
			enabled = false;
		}
		
		// Width is the health percentage plus the style's left and right border widths. For
		// example, health 40 of 80 with borders of 4 and 4 gives 50 + 8 = 58.
		healthBarLength = (stats.health / stats.maxHealth * 100.0f) + horizontalBorderOffset;
	}
	
	void OnGUI()
	{
		worldPosition = new Vector3(me.position.x, me.position.y + heightAdjustment, me.position.z);
		screenPosition = mainCamera.WorldToScreenPoint(worldPosition);
		
		healthBarRect.x = screenPosition.x - healthBarLength * 0.5f;
		// Screen y grows upward but GUI y grows downward, so the value is flipped using the height
		// cached in Awake.
		healthBarRect.y = screenHeight - screenPosition.y;
		healthBarRect.width = healthBarLength;
		healthBarRect.height = healthBarHeight;
		
		GUI.Label(healthBarRect, string.Empty, style);
	}
	
	void ShotByPlayer()
	{
		if(stats.health > 0)
			enabled = true;
	}
	
	void OnKilled()
	{
		enabled = false;
	}
}
