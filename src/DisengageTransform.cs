using UnityEngine;

public class DisengageTransform : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		transform.parent = null;
	}
}
