using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs on a fresh world with its own data folder; errors and exceptions that the game logs are kept.
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;
	protected readonly List<string> errors = new List<string>();

	protected GameTest()
	{
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Host.Reset(dataPath);
		Listen();
	}

	// the engine forgets its log listener with each new world
	protected void Listen()
	{
		Application.RegisterLogCallback((text, trace, type) =>
		{
			if (type == LogType.Error || type == LogType.Exception) errors.Add(text);
		});
	}

	// the boot scene as the start program holds it, with what the test sets on it before its first frame, run until
	// Bootstrap has loaded the menu, whose scene holds a main camera
	protected static bool Boot(Action loaded = null)
	{
		BootScene.Load();
		if (loaded != null) loaded();
		if (!Host.RunUntil(() => Application.loadedLevelName == "menu", 30f)) return false;
		MainCamera();
		return true;
	}

	// the main camera that the menu and the level scenes hold
	protected static void MainCamera()
	{
		Make("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	// edits a saved GameData record and signs its file anew, so that only the record's own checks can tell
	protected void EditSaved(string key, string from, string to)
	{
		string file = Path.Combine(dataPath, "GameData", key);
		string record = File.ReadAllLines(file)[1];
		Assert.Contains(from, record);
		string edited = record.Replace(from, to);
		File.WriteAllText(file, CRC32.Secure(edited) + "\n" + edited);
	}

	// the menu scene's controller with the roots and widgets its Awake and Start reach, asleep until the test has added the rest
	protected static MenuController MenuScene()
	{
		GameObject go = Asleep("MenuController");
		var menu = go.AddComponent<MenuController>();
		menu.mainRoot = new GameObject("Main");
		menu.newGameRoot = new GameObject("New Game");
		menu.loadingRoot = new GameObject("Loading");
		menu.optionsRoot = new GameObject("Options");
		menu.helpRoot = new GameObject("Help");
		menu.armoryRoot = new GameObject("Armory");
		menu.multiplayerRoot = new GameObject("Multiplayer");
		menu.leaderboardButton = new GameObject("Leaderboard");
		menu.loadingLabel = Child<UILabel>(menu.loadingRoot, "Label");
		menu.loadingProgressLabel = Child<UILabel>(menu.loadingRoot, "Progress");
		menu.uiCamera = Child<UICamera>(go, "UI Camera");
		menu.titleShowBehaviour = Child<UIPanel>(go, "Title");
		menu.phTokenTextfield = Child<Textfield>(go, "Token");
		menu.phSecretTextfield = Child<Textfield>(go, "Secret");
		menu.phTokenLabel = Child<UILabel>(go, "Token Label");
		menu.phSecretLabel = Child<UILabel>(go, "Secret Label");
		return menu;
	}

	// a scene object with the given components
	protected static GameObject Make(string name, params Type[] components)
	{
		var go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// a scene object with its components, asleep until the test has set their fields and wakes it
	protected static GameObject Asleep(string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// an object under the parent, at its place, with the given components (asleep while the parent is)
	protected static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// the same with one component, which it returns
	protected static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	// NGUI's UICamera: a finger lands on the button and lifts; a button that takes no press is an error unless told otherwise
	protected static void Press(Component button, SendMessageOptions options = SendMessageOptions.RequireReceiver)
	{
		button.SendMessage("OnPress", true, options);
		button.SendMessage("OnPress", false, options);
	}

	// the player walks to the place (the joystick's part)
	protected static void Walk(GameObject player, Vector3 to)
	{
		player.GetComponent<CharacterController>().Move(to - player.transform.position);
		Host.RunFrames(2);
	}

	public virtual void Dispose()
	{
		Host.Reset(Path.Combine(Path.GetTempPath(), "game-tests", "idle"));
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
