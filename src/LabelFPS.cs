using UnityEngine;

[RequireComponent( typeof( UILabel ) )]
public class LabelFPS : MonoBehaviour 
{
	public float updateInterval = 0.5f;
	
	private float   accum		= 0.0f;	// FPS accumulated over the interval
	private int     frames		= 0; 	// Frames drawn over the interval
	private float   timeLeft				; // Left time for current interval
	private float   sum			= 0.0f;
	private int		samples		= 0;

	private float lastUpdateTime		= 0.0f;
	private UILabel label;
	
	void Start()
	{
		label = GetComponent<UILabel>();
		timeLeft = updateInterval;
	}
	
	void Update()
	{
		if(lastUpdateTime == 0f)
		{
			lastUpdateTime = Time.realtimeSinceStartup;
			return;
		}
		
		float deltaTime = Time.realtimeSinceStartup - lastUpdateTime;
		timeLeft -= deltaTime;
		accum += 1.0f / deltaTime ;
		++frames;

		// Interval ended - update GUI text and start new interval
		if(timeLeft <= 0.0)
		{
			float fps = accum/frames;
			sum += fps;
			samples++;
			label.text = Mathf.FloorToInt(fps).ToString();
			timeLeft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
		lastUpdateTime = Time.realtimeSinceStartup;
	}
}
