/*
 * Keeps a list of IGetSaved objects and saves or loads all of them in registration order. Each
 * pass reports fractional progress per object, then raises OnSaved or OnLoaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Xml.Serialization;

public class GameSaveManager : MonoBehaviour {

	private static GameSaveManager instance;
	private List<IGetSaved> managedObjects = new List<IGetSaved>(16);
	
	public delegate void GameSaveManagerHandler(); 
	public static event GameSaveManagerHandler OnSaved;
	public static event GameSaveManagerHandler OnLoaded;
	
	public delegate void GameSaveManagerProgressHandler(float progress); 
	public static event GameSaveManagerProgressHandler OnGameSaveManagerProgress;
	
	
	public static GameSaveManager Instance {
		get {
			// Searches the scene only while the cached reference is null or destroyed, and never
			// creates a manager, so it can return null.
			if (!instance)
				instance = FindObjectOfType(typeof(GameSaveManager)) as GameSaveManager;
			return instance;
		}
	}
	
	public void Add(IGetSaved obj) {
		// Duplicate registrations are ignored, so each object is saved once per pass.
		if (!managedObjects.Contains(obj))
			managedObjects.Add(obj);
	}
	
	public void Remove(IGetSaved obj) {
		if (managedObjects.Contains(obj))
			managedObjects.Remove(obj);
	}
	
	public void Save(bool ensurePersist) {
		int total = managedObjects.Count;
		int currentIndex = 1;
		foreach (IGetSaved obj in managedObjects) {
			obj.Save();
			
			if(OnGameSaveManagerProgress != null) {
				// Progress runs from 1/total up to 1, e.g. four objects report 0.25, 0.5, 0.75,
				// 1.0. An empty list reports nothing but still raises OnSaved.
				OnGameSaveManagerProgress((float)currentIndex / (float)total);
			}
			currentIndex++;
		}
		
		if(ensurePersist) {
			// Only then are pending PlayerPrefs writes flushed to disk. The parameterless Save
			// skips this.
			PlayerPrefs.Save();
		}
		if(OnSaved != null) {
			OnSaved();
		}
	}
	
	public void Save() {
		this.Save(false);
	}

	public void Load() {
		int total = managedObjects.Count;
		int currentIndex = 1;
		foreach (IGetSaved obj in managedObjects) {
			obj.Load();
			
			if(OnGameSaveManagerProgress != null) {
				// Same progress scheme as Save; OnLoaded fires after every object has loaded.
				OnGameSaveManagerProgress((float)currentIndex / (float)total);
			}
			currentIndex++;
		}
		
		if(OnLoaded != null) {
			OnLoaded();
		}
	}
}
