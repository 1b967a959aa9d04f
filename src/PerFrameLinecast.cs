/*
 * Each frame, and on enable, linecasts 1000 units along local forward and stores the hit.
 */
using UnityEngine;

public class PerFrameLinecast : PerFrameCast {
	
	private Vector3 offset;
	
	void Start () {
		offset = new Vector3 (0f, 0f, 1000f);
	}
	
	void Update () {
		Physics.Linecast (tr.position, tr.position+tr.TransformDirection(offset), out hitInfo, layerMask);
	}
	
	void OnEnable () {
		Update ();
	}
}
