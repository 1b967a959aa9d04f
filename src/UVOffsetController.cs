/*
 * Flickers a texture by stepping its main offset through (0,0), (0.5,0), (0,0.5) and (0.5,0.5).
 * Each instance gets a random start and a fixed random rate, and the illumination texture property
 * can follow the same offset.
 */
using UnityEngine;

public class UVOffsetController : MonoBehaviour 
{
	public bool modifyIlluminTexture;
    public float minUpdateRate = 0.25f;
    public float maxUpdateRate = 2.0f;
    public string illuminProperty = "_Illum";
    
    private float updateRate;
    private int uvPosition;
    private Material mat;    
    private bool animate;	
    
    private void Awake()
    {
        mat = renderer.material;
        // The integer Range excludes 4, giving a start of 0 to 3, so instances are out of step.
        uvPosition = Random.Range(0, 4);
        updateRate = Random.Range(minUpdateRate, maxUpdateRate);
    }

    private void Start()
    {
        InvokeRepeating("Animate", updateRate, updateRate);
    }

    private void Animate()
    {
        Vector2 newOffset = Vector2.zero;
        switch(uvPosition)
        {
            case 1:
                newOffset.x = 0.5f;
                break;

            case 2:
                newOffset.y = 0.5f;
                break;

            case 3:
                newOffset.x = 0.5f;
                newOffset.y = 0.5f;
                break;                                       
        }

        mat.mainTextureOffset = newOffset;
		
		if(modifyIlluminTexture)
		{
			mat.SetTextureOffset (illuminProperty, newOffset);
		}
        
        // Advances one step and wraps 3 back to 0.
        uvPosition = ++uvPosition % 4;
    }    
}
