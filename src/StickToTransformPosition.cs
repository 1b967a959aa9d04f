/*
 * Copies stickTo's position every LateUpdate, after all Update calls; rotation is left alone.
 */
using UnityEngine;

public class StickToTransformPosition : MonoBehaviour
{
	public Transform stickTo;
	
	private Transform me;
	
	void Awake()
	{
		me = transform;
	}
	
	void LateUpdate()
	{
		me.position = stickTo.position;
	}
}
