using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class ConstructionCamera : MonoBehaviour
{
	public Vector3 playerRotation;
	public float height;
	
	// Use this for initialization
	void Awake ()
	{
		if (Application.isPlaying)
		{
			enabled = false;
			camera.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.eulerAngles = playerRotation;
		var p = transform.position;
		p.y = height;
		transform.position = p;
	}
}
