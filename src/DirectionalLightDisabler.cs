using UnityEngine;

[RequireComponent (typeof(Light))]
public class DirectionalLightDisabler : MonoBehaviour
{	
	// Use this for initialization
	void Awake ()
	{
		if (QualitySettings.GetQualityLevel() != 5) 
		{
			this.light.enabled = false;
		}
	}
}
