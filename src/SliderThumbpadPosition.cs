/*
 * Loads the saved thumbpad position into the slider and repositions the joystick on each slider
 * change. It saves the last value under the same key when disabled.
 */
using UnityEngine;

[RequireComponent( typeof( UISlider ) )]
public class SliderThumbpadPosition : MonoBehaviour 
{
	public JoystickSizer joystickSizer;
	
	private UISlider slider;
	private float sliderValue;
	
	private int init;
	
	void Awake()
	{
		slider = GetComponent<UISlider>();
	}
	
	void Start()
	{
		float value = PlayerPrefs.GetFloat( "thumbpad-position", 0f );
		slider.sliderValue = value;
	}
	
	void OnSliderChange( float sliderValue )
	{
		// The joystick texture is shown only from the third change on, so the first two changes,
		// such as the value set in Start, do not reveal it.
		if( init > 1 )
		{
			joystickSizer.guiTexture.enabled = true;
		}
		
		this.sliderValue = sliderValue;
		joystickSizer.Reposition( sliderValue );
		
		init++;
	}
	
	void OnDisable()
	{
		if( joystickSizer != null )
		{
			joystickSizer.guiTexture.enabled = false;
		}
	
		// The last value received is saved, or 0 if the slider never changed.
		PlayerPrefs.SetFloat( "thumbpad-position", sliderValue );
		
		if( Debug.isDebugBuild )
		{
			Debug.Log( "thumbpad-position: " + sliderValue );
		}
	}
}
