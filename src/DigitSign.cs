/*
 * Shows one digit by swapping its material's texture, clamping values to 0–9, so digitTextures
 * needs ten entries; it starts on a random digit unless random is turned off.
 */
using UnityEngine;

public class DigitSign : MonoBehaviour {
	
	public Texture[] digitTextures;
	
	public bool random = true;
	
	int digit = 0;
	
	
	void Awake() {
		
		material = renderer.material;
		
		if( random ) {
			Digit = UnityEngine.Random.Range(0, 10);
		}
	}
	
	public int Digit {
		
		get {
			
			return digit;
		}
		
		set {
			
			digit = Mathf.Max(0, Mathf.Min(9, value));
			
			material.mainTexture = digitTextures[digit];
					
		}
		
	}
	
	Material material;
	
}
