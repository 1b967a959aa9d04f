/*
 * While the FogOfWar reports UpdateFog, reveals a circle of radius around this object every frame;
 * all revealers share one static FogOfWar lookup.
 */
using UnityEngine;

public class FogOfWarRevealer : MonoBehaviour 
{
	private Transform 		me;
	private static 			FogOfWar	fow;

	public float			radius		= 5.0f;
	
	void Start()
	{
		if(fow == null){
			fow = FindObjectOfType(typeof(FogOfWar)) as FogOfWar;
		}
		me = transform;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(fow != null && fow.UpdateFog){
			fow.Reveal(me.position, radius);
		}
	}
}
