/*
 * Writes the owner's name over a networked player. Stats turns the text white for a moment on a hit
 * and then puts back cachedColor, the style's own colour.
 */
using UnityEngine;

public class PlayerNameTag : MonoBehaviour
{
	public GUIStyle style;
	public float heightOffset = 2.0f;
	
	[HideInInspector]
	public Color cachedColor;
	
	float nameTagWidth = 100.0f;
	float nameTagHeight = 20.0f;
	
	// internal
	
	string playerName;
	Camera mainCamera;
	Transform me;
	Rect nameTagRect;
	
	void Awake()
	{
		useGUILayout = false;
		
		cachedColor = style.normal.textColor;
		me = transform;
		nameTagRect = new Rect();
	}
	
	void Start()
	{
		playerName = PhotonView.Get(this).owner.name;
		mainCamera = Camera.main;
	}
	
	void OnGUI()
	{
		Vector3 screenPosition = mainCamera.WorldToScreenPoint(me.position + Vector3.up * heightOffset);
		
		nameTagRect.x = screenPosition.x - nameTagWidth * 0.5f;
		nameTagRect.y = Screen.height - screenPosition.y;
		nameTagRect.width = nameTagWidth;
		nameTagRect.height = nameTagHeight;
		
		GUI.Label(nameTagRect, playerName, style);
	}
}
