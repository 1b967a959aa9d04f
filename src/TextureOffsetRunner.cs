/*
 * Scrolls the material's main texture along one axis over time, and optionally a second texture
 * property as well.
 */
using UnityEngine;

public class TextureOffsetRunner : MonoBehaviour
{
	
	public float speed = 1f;
	public Direction direction;
	public enum Direction
	{
		X = 0, Y = 1
	}
	
	public bool modifyIlluminTexture;
	public string illuminProperty = "_Illum";
	
	Material material;
	Vector2 offset;
	
	void Awake()
	{
		// Accessing renderer.material gives this renderer its own material instance.
		material = renderer.material;
	}
	
	void Update()
	{
		switch (direction)
		{
			case Direction.X:
				// The offset wraps within 0 to 1. For example, time 7.5 at speed 0.2 gives 1.5 % 1
				// = 0.5.
				offset.x = (Time.time * speed) % 1;
				break;
			case Direction.Y:
				offset.y = (Time.time * speed) % 1;
				break;
		}
		
		material.mainTextureOffset = offset;
		
		if (modifyIlluminTexture) {
			material.SetTextureOffset(illuminProperty, offset);
		}
	}
}
