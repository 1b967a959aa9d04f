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

	// the boot scene as the start program holds it, run until Bootstrap has loaded the menu, whose scene holds a main camera
	protected static bool Boot()
	{
		BootScene.Load();
		if (!Host.RunUntil(() => Application.loadedLevelName == "menu", 30f)) return false;
		Make("Main Camera", typeof(Camera)).tag = "MainCamera";
		return true;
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
		var go = new GameObject("MenuController");
		go.SetActive(false);
		var menu = go.AddComponent<MenuController>();
		menu.mainRoot = new GameObject("Main");
		menu.newGameRoot = new GameObject("New Game");
		menu.loadingRoot = new GameObject("Loading");
		menu.optionsRoot = new GameObject("Options");
		menu.helpRoot = new GameObject("Help");
		menu.armoryRoot = new GameObject("Armory");
		menu.multiplayerRoot = new GameObject("Multiplayer");
		menu.leaderboardButton = new GameObject("Leaderboard");
		menu.loadingLabel = Child<UILabel>("Label", menu.loadingRoot.transform);
		menu.loadingProgressLabel = Child<UILabel>("Progress", menu.loadingRoot.transform);
		menu.uiCamera = Child<UICamera>("UI Camera", go.transform);
		menu.titleShowBehaviour = Child<UIPanel>("Title", go.transform);
		menu.phTokenTextfield = Child<Textfield>("Token", go.transform);
		menu.phSecretTextfield = Child<Textfield>("Secret", go.transform);
		menu.phTokenLabel = Child<UILabel>("Token Label", go.transform);
		menu.phSecretLabel = Child<UILabel>("Secret Label", go.transform);
		return menu;
	}

	protected static T Child<T>(string name, Transform parent) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	// a scene object with the given components
	protected static GameObject Make(string name, params Type[] components)
	{
		var go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public virtual void Dispose()
	{
		Host.Reset(Path.Combine(Path.GetTempPath(), "game-tests", "idle"));
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
