/*
 * Turns off the attached light in Awake unless the current quality level equals QualityManager's
 * Fantastic setting.
 */
using UnityEngine;

[RequireComponent (typeof(Light))]
public class DirectionalLightDisabler : MonoBehaviour
{	
	// Use this for initialization
	void Awake ()
	{
		if (QualitySettings.GetQualityLevel() != (int)QualityManager.GraphicSetting.Fantastic) 
		{
			this.light.enabled = false;
		}
	}
}
