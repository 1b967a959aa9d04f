/*
 * In LateUpdate, after every Update has run, shows this object's renderer only where the shared
 * FogOfWar reports its position visible.
 */
using UnityEngine;

public class FogOfWarVisbilityChecker : MonoBehaviour {
	private Transform 		me;
	private static 			FogOfWar	fow;
	
	void Start()
	{
		if(fow == null){
			fow = FindObjectOfType(typeof(FogOfWar)) as FogOfWar;
		}
		me = transform;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(fow != null && fow.UpdateFog){
			renderer.enabled = fow.IsVisible(me.position);
		}
	}
}
