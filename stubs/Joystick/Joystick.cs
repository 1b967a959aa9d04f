// Stand-in for the on-screen Joystick of Unity's Standard Assets (Mobile): a small working replacement. A finger that lands
// inside the pad (its GUITexture's pixelInset) is taken until it lifts; position is the finger's offset from the pad's
// centre, -1..1 on each axis. A disabled joystick lets go of its finger and reads zero.
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class Joystick : MonoBehaviour
{
	public Vector2 position;

	int fingerId = -1;

	public bool IsFingerDown()
	{
		return fingerId != -1;
	}

	void OnDisable()
	{
		Release();
	}

	void Release()
	{
		fingerId = -1;
		position = Vector2.zero;
	}

	void Update()
	{
		Rect pad = guiTexture.pixelInset;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (fingerId == -1 && touch.phase == TouchPhase.Began && pad.Contains(touch.position))
			{
				fingerId = touch.fingerId;
			}
			if (touch.fingerId != fingerId)
			{
				continue;
			}
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				Release();
				return;
			}
			float halfWidth = pad.width * 0.5f, halfHeight = pad.height * 0.5f;
			position.x = Mathf.Clamp((touch.position.x - (pad.x + halfWidth)) / halfWidth, -1f, 1f);
			position.y = Mathf.Clamp((touch.position.y - (pad.y + halfHeight)) / halfHeight, -1f, 1f);
			return;
		}
		// no finger is held, or the held one is gone
		Release();
	}
}
