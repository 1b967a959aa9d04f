/*
 * Sets this object's local position to the vector set in the inspector, once, at Start.
 */
using UnityEngine;

public class FuckingButtonPositionHackBullshit : MonoBehaviour {

	public Vector3 whereTheFuckToPutIt;
	
	// Use this for initialization
	void Start () {
		this.transform.localPosition = whereTheFuckToPutIt;
	}
}
