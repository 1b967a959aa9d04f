/*
 * Shows the average frame rate, recomputed every half second, and offers a button that toggles the
 * fow object when one is assigned.
 */
using UnityEngine;


public class FPSDisplay : MonoBehaviour 
{
	private int frameCount = 0;
	private float fps = 0.0f;
	private float timeLeft;
	private float rateSum;
	float updateInterval = 0.5F;
	
	public GameObject fow;
	
	
	void Start ()
	{
		timeLeft = updateInterval;
	}
	void Update()
	{
		frameCount += 1;
		timeLeft -= Time.deltaTime;
		// Adds each frame's own rate: frames of 0.02 s at timeScale 1 add 50 each, so the average
		// is 50.
		rateSum += (Time.timeScale / Time.deltaTime);
		
		if(timeLeft <= 0.0f) 
		{
			fps = rateSum / frameCount;
			timeLeft = updateInterval;
			rateSum = 0.0f;
			frameCount = 0;
		}
	}
	void OnGUI() 
	{
		GUI.Label(new Rect(10, 10, 100, 25), fps.ToString());
		
		if(fow != null && GUI.Button(new Rect(Screen.width - 110, 10, 100, 60), "Toggle"))
		{
			fow.SetActive(!fow.activeSelf);
		}
	}
}
