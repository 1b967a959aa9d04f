using UnityEngine;

/**
 * helper class to control target frame rate
 */
public class TargetFrameRate : MonoBehaviour
{
	public int defaultTargetFrameRate = 60;
   	
	private void Awake()
	{
		Application.targetFrameRate = this.defaultTargetFrameRate;
	}
}
