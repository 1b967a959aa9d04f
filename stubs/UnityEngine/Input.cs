// Stand-in for the Unity engine (Input: the touches on the screen, as the host side gives them through Host.Touch): a plain host that lets the scripts run.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public sealed class Input
	{
		internal static List<Touch> s_touches = new List<Touch>();

		public static int touchCount { get { return s_touches.Count; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }

		// after each frame a touch that began is held still, and one that ended is lifted
		internal static void EndFrame()
		{
			s_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_touches.Count; i++)
			{
				Touch t = s_touches[i];
				if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved)
				{
					t.phase = TouchPhase.Stationary;
					s_touches[i] = t;
				}
			}
		}

		internal static void Set(int fingerId, Vector2 position, bool down)
		{
			int i = s_touches.FindIndex(t => t.fingerId == fingerId);
			if (i < 0)
			{
				if (down) s_touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
				return;
			}
			Touch touch = s_touches[i];
			if (down) touch.position = position;
			touch.phase = down ? TouchPhase.Moved : TouchPhase.Ended;
			s_touches[i] = touch;
		}
	}
}
