// Stand-in for the Unity engine: the host side of the player loop. The start program and the tests drive the engine through
// this class (a fresh world, frames, quit and pause) and give it what a device or the editor would (registered prefabs).
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		// the length of one frame in seconds of unscaled time
		public static float frameTime = 0.02f;

		// ends the current world as a quit would and starts an empty one whose data folder is dataPath
		public static void Reset(string dataPath)
		{
			if (World.s_objects.Count > 0) Quit();
			World.Clear();
			Resources.s_registered.Clear();
			Time.Reset();
			Physics.Reset();
			QualitySettings.Reset();
			Shader.globalMaximumLOD = int.MaxValue;
			Display.s_displays.RemoveRange(1, Display.s_displays.Count - 1);
			TouchScreenKeyboard.s_open = null;
			GUI.s_pressed.Clear();
			Input.s_touches.Clear();
			Application.s_dataPath = dataPath;
			Application.s_logCallback = null;
			Application.SetLoadedLevel("boot");
			Directory.CreateDirectory(dataPath);
			PlayerPrefs.Load();
		}

		public static void Frame() { World.Frame(frameTime); }

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		// runs frames for the given seconds of unscaled time
		public static void RunFor(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end - frameTime * 0.5f) Frame();
		}

		// runs frames until the condition holds or the given seconds of unscaled time have passed; true when it holds
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
		{
			float end = Time.realtimeSinceStartup + maxSeconds;
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (Time.realtimeSinceStartup >= end || clock.Elapsed.TotalSeconds > 120) return false;
				Frame();
			}
			return true;
		}

		// what the engine does when the application quits: OnApplicationQuit to every script, every object disabled and
		// destroyed (OnDisable, OnDestroy), then the preferences written
		public static void Quit()
		{
			World.SendToAll("OnApplicationQuit", null);
			World.DestroyScene();
			PlayerPrefs.Save();
		}

		// what the engine does when the device pauses or resumes the application
		public static void Pause(bool paused) { World.SendToAll("OnApplicationPause", paused); }

		// a finger touches the screen at the position (pixels from the lower left) or moves there; it stays down until Lift
		public static void Touch(int fingerId, Vector2 position) { Input.Set(fingerId, position, true); }
		public static void Lift(int fingerId) { Input.Set(fingerId, Vector2.zero, false); }

		// a GUI button (GUI.Button, GUI.RepeatButton, GUILayout.Button) with this text reports a press during the next frame
		public static void PressButton(string text) { GUI.s_pressed.Add(text); }

		// the player types into the open touch keyboard and closes it
		public static void Type(string text)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.s_open;
			if (k == null) return;
			k.text = text;
			k.done = true;
			TouchScreenKeyboard.s_open = null;
		}

		// a second display is plugged in, or taken away
		public static void ConnectDisplay(int width, int height) { Display.s_displays.Add(new Display(Display.s_displays.Count, width, height)); }
		public static void DisconnectDisplay() { Display.s_displays.RemoveRange(1, Display.s_displays.Count - 1); }

		// a prefab: an object kept out of the scene, that Resources.Load(name) finds and Instantiate copies
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name, true);
			Resources.s_registered[name] = go;
			return go;
		}
	}
}
