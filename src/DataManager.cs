/*
 * Persists game data for a Unity scene in two stores. The first holds three records (game
 * settings, the active profile's player record, and that player's progress state), written through
 * Persister and read through Unpersister under string keys. The second holds loose key/value data,
 * kept in PlayerPrefs or, for SetData/GetData, in checksummed files under
 * persistentDataPath/GameData. Awake runs first: it loads the game record, whose ActiveProfile
 * builds the player and state keys, then loads the player record and optionally the progress
 * state. LoadProgress marks the manager ready and announces it, while SaveProgress writes state
 * and player and then flushes PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Data Storage Manager
/// </summary>
public class DataManager : MonoBehaviour
{
	/// <summary>
	/// Chooses where SetData/GetData keep their blobs: files under GameData when true, PlayerPrefs
	/// strings when false. HasKey, DeleteKey and DeleteAllKeys also check or delete files only
	/// while it is true.
	/// </summary>
	public bool saveDataToDisk = true;
	
	// xml version
	public int currentXmlVersion = 1;

	public string gameVersion = "1.0";
	
	// Xml keys names
	public string keyGame = "Game";
	public string keyPlayer = "Player";
	public string keyState = "State";
	
	/// <summary>
	/// Copied into each new PlayerPersist before it is read or first written.
	/// </summary>
	public int numPlayerMechanicsKeys;
	
	public int numAchievementKeys;
	
	/// <summary>
	/// Copied into every StatePersist this class creates, whether loaded, saved or lazily built.
	/// </summary>
	public int numStateMechanicsKeys;
	
	public bool autoLoadProgress = true;
	
	public bool saveOnApplicationQuit = true;
	
	public bool saveOnApplicationPause = true;
	
	/// <summary>
	/// Keys merged into ManagedDataKeys even if they were never touched through the getters or
	/// setters.
	/// </summary>
	public List<string> requiredManagedDataKeys;
	
	// For GameData and PlayerPrefs
	private Dictionary<string, bool> managedDataKeys = new Dictionary<string, bool>();
	
	public const string DataManagerReady = "OnDataManagerReady";
	
	public delegate void DataManagerHandler(DataManager dm);
	public static event DataManagerHandler OnDataManagerReady;
	
	/// <summary>
	/// Static so the missing-instance warning is logged once per run, not on every failed lookup.
	/// </summary>
	private static bool warned;
	
	private static DataManager _instance = null;
	/// <summary>
	/// Looks up the scene's DataManager once and caches it. If none exists but a main camera does,
	/// it adds one to the camera, which runs that component's Awake. With neither, it returns null
	/// and warns once.
	/// </summary>
	public static DataManager instance {
		get {
			// if we don't have our own reference yet
			if(_instance == null) {
				// use our static method to find one
				_instance = FindObjectOfType(typeof(DataManager)) as DataManager;

				// if there's none to be found but a camera exists
				if( _instance == null && Camera.main != null) {
					if(Debug.isDebugBuild) {
						Debug.Log("creating DataManager on main camera");
					}
					_instance = Camera.main.gameObject.AddComponent(typeof(DataManager)) as DataManager;
				}

				// yell at us if we simply don't have one
				if( _instance == null && warned == false) {
					warned = true;
					Debug.LogWarning("unable to locate DataManager in scene");
				}
			}
			// and return it!
			return _instance;
		}
	}
	
	GamePersist game;
	PlayerPersist player;
	StatePersist state;
	
	bool isReady;
	
	int blobXferCounter = 0;

	private string KeyGame {
		get { return keyGame; }
	}

	private string KeyPlayer {
		// One player record per profile slot, e.g. profile 2 gives "Player2".
		get { return keyPlayer + game.ActiveProfile; }
	}

	private string KeyState {
		// Progress is keyed per profile too, e.g. "State" + "Player" + 2 gives "StatePlayer2", so
		// each slot keeps its own progress.
		get { return keyState + keyPlayer + game.ActiveProfile; }
	}
	
	void Awake() {
		//populate initial data
		game = new GamePersist();
		
		// The game record must load before the player record, because KeyPlayer reads
		// game.ActiveProfile. When nothing is stored, the defaults are written and read back, so
		// later runs find a record.
		if (!Unpersister.Read (game, KeyGame)) {
			Persister.Write(game, KeyGame);
			if(Application.isEditor) {
				Debug.Log("wrote initial "+KeyGame+" data to persistence.");
			}
			if (!Unpersister.Read (game, KeyGame)) {
				Debug.LogError ("critical error with creating and loading initial game persistance data!");
			}
		} else if(Application.isEditor) {
			Debug.Log("read "+KeyGame+" data from persistence.");
		}
		
		player = new PlayerPersist();
		// Counts are set before the read and before any default write, so both use this scene's
		// configured counts.
		player.NumAchievements = numAchievementKeys;
		player.NumMechanics = numPlayerMechanicsKeys;
		string k = KeyPlayer;
		if (!Unpersister.Read (player, k)) {
			Persister.Write(player, k);
			if(Application.isEditor) {
				Debug.Log("wrote initial "+k+" data to persistence.");
			}
			if (!Unpersister.Read (player, k)) {
				Debug.LogError ("critical error with creating and loading initial player persistance data!");
			}
		} else if(Application.isEditor) {
			Debug.Log("read "+k+" data from persistence.");
		}
		
		// When disabled, nothing else sets isReady and no ready notification fires until
		// LoadProgress is called explicitly.
		if(autoLoadProgress) {
			LoadProgress();
		}
	}

	public bool IsReady {
		get { return isReady; }
	}

	public void ActivateProfile(int profile) {
		// The setter ignores out-of-range slots, so an invalid profile just reloads the current
		// slot's player. Progress state is not reloaded here; LoadProgress reads it under the new
		// KeyState.
		game.ActiveProfile = profile;
		if (!Unpersister.Read (player, KeyPlayer)) {
			Debug.LogError ("critical error with reading persistance data!");
		}
	}
	
	public void SavePlayer() {
		if(player != null) {
			if(!Persister.Write(player, KeyPlayer)) {
				Debug.LogError ("critical error with saving player persistance data!");
			}
		}
	}
	
	public void SaveProgress() {
		// State is null after ResetProgress, so a fresh default state with the configured count is
		// written instead.
		if(state == null) {
			state = new StatePersist();
			state.NumMechanics = numStateMechanicsKeys;
		}
		if(!Persister.Write(state, KeyState)) {
			Debug.LogError ("critical error with saving progress persistance data!");
		}
		// Player is saved after state, then PlayerPrefs.Save flushes pending preference writes to
		// disk.
		SavePlayer();
		PlayerPrefs.Save();
	}
	
	public void LoadProgress() {
		// Reads into a temporary object so that a failed read leaves the current State untouched.
		StatePersist temp = new StatePersist();
		temp.NumMechanics = numStateMechanicsKeys;
		string k = KeyState;
		if (!Unpersister.Read (temp, k)) {
			Persister.Write(temp, k);
			if(Application.isEditor) {
				Debug.Log("wrote initial "+k+" data to persistence.");
			}
			
			// No stored state means a fresh start: defaults are written, and the player is flagged
			// as having a game in progress and saved.
			player.GameInProgress = true;
			SavePlayer();
			
			if (!Unpersister.Read (temp, k)) {
				Debug.LogError ("critical error with reading progress persistance data!");
			} else {
				State = temp;
			}
		} else {
			if(Application.isEditor) {
				Debug.Log("read "+k+" data from persistence.");
			}
			State = temp;
		}
		// Readiness is set whichever branch ran, even after a failed re-read. SendMessage reaches
		// components on this GameObject, while the static event reaches any subscriber.
		isReady = true;
		// send message as alternative to subscribing to the event
		SendMessage(DataManagerReady, this, SendMessageOptions.DontRequireReceiver);
		// fire event
		if(OnDataManagerReady != null) {
			OnDataManagerReady(this);
		}
	}
	
	public void ResetProgress() {
		player.Reset(KeyState);
		// Clearing state makes the State getter and SaveProgress build a new default object on
		// next use.
		state = null;
		SavePlayer();
	}
		
	//getters and setters follow after this line ======================================	
	
	public GamePersist Game {
		get { return game; }
	}
	
	public PlayerPersist Player {
		get { return player; }
	}
	
	public StatePersist State
	{
		get { 
			// Lazily built so callers never get null, even before LoadProgress or after
			// ResetProgress.
			if(state == null) {
				state = new StatePersist();
				state.NumMechanics = numStateMechanicsKeys;
			}
			return state; 
		}
		internal set {
			this.state = value; 
		}
	}
	
	public float MusicVolume {
		// Without a player record, the volume and mute settings fall back to fixed defaults (0.3,
		// 1.0, false) and setters are silently dropped.
		get { if(player != null) { return player.musicVolume; } return 0.3f; }
		set { if(player != null) { player.musicVolume = value; } }
	}
	
	public float EffectsVolume {
		get { if(player != null) { return player.effectsVolume; } return 1.0f; }
		set { if(player != null) { player.effectsVolume = value; } }
	}
	
	public bool MusicDisabled {
		get { if(player != null) { return player.muteMusic; } return false; }
		set { if(player != null) { player.muteMusic = value; } }
	}

	//getters and setters end before this line ======================================

	void OnApplicationPause() {
		// The game check skips saving when Awake has not yet built the persisted records.
		if(game != null && saveOnApplicationPause) {
			SaveProgress();
			if(Application.isEditor) {
				Debug.Log("progress saved upon pause");
			}
		}
	}
	
	void OnApplicationQuit() {
		if(saveOnApplicationQuit) {
			SaveProgress();
			if(Application.isEditor) {
				Debug.Log("progress saved upon quit");
			}
		}
	}
	
	// gets built-in and custom managed keys
	public List<string> ManagedDataKeys {
		get {
			// Returns a new list each call, so callers cannot change the tracked set through it.
			// Tracked keys come first, then required keys not already present.
			List<string> tempManagedDataKeys = new List<string>();
			foreach( string s in managedDataKeys.Keys ) {
				tempManagedDataKeys.Add(s);
			}
			
			foreach( string s in requiredManagedDataKeys ) {
				if(!tempManagedDataKeys.Contains(s)) {
					tempManagedDataKeys.Add(s);
				}
			}
			return tempManagedDataKeys;
		}
	}
	
	
	// ints
	public void SetInt(string key, int i) {
		// Every typed getter and setter registers its key, including reads of absent keys, so
		// DeleteKey and DeleteAllKeys know which disk files to remove.
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		PlayerPrefs.SetInt(key, i);
	}
	
	public int GetInt(string key) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		return PlayerPrefs.GetInt(key);
	}
	
	public int GetInt(string key, int defaultValue) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		return PlayerPrefs.GetInt(key, defaultValue);
	}
	
	
	// floats
	public void SetFloat(string key, float f) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		PlayerPrefs.SetFloat(key, f);
	}
	
	public float GetFloat(string key) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		return PlayerPrefs.GetFloat(key);
	}
	
	public float GetFloat(string key, float defaultValue) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		return PlayerPrefs.GetFloat(key, defaultValue);
	}
	
	
	// strings
	public void SetString(string key, string s) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		PlayerPrefs.SetString(key, s);
	}
	
	public string GetString(string key) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		return PlayerPrefs.GetString(key);
	}
	
	public string GetString(string key, string defaultValue) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		return PlayerPrefs.GetString(key, defaultValue);
	}

	
	// string "blobs" similar to cookies
	public void SetData(string key, string s) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		// In disk mode, the key becomes the file name under GameData.
		if(saveDataToDisk) {
			DataManager.WriteToGameData(s, key);
		} else {
			PlayerPrefs.SetString(key, s);
		}
	}
	
	public string GetData(string key) {
		if(!managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Add(key, true);
		}
		if(saveDataToDisk) {
			// Returns an empty string when the file is missing or fails its checksum.
			return DataManager.ReadFromGameData(key);
		}
		return PlayerPrefs.GetString(key);
	}
	
	
	// common methods
	public bool HasKey(string key) {
		// Checks PlayerPrefs first and falls back to a GameData file only in disk mode.
		bool result = PlayerPrefs.HasKey(key);
		if(!result && saveDataToDisk) {
			result = DataManager.GameDataExists(key);
		}
		return result;
	}
	
	public void DeleteKey(string key) {
		if(managedDataKeys.ContainsKey(key)) {
			managedDataKeys.Remove(key);
		}
		if(saveDataToDisk) {
			DataManager.DeleteFromGameData(key);
		}
		PlayerPrefs.DeleteKey(key);
	}
	
	public void DeleteAllKeys() {
		if(saveDataToDisk) {
			// Only files for tracked keys are deleted, so other files in GameData remain. Clear
			// runs after the loop because changing the dictionary while enumerating it would
			// throw.
			foreach( string s in managedDataKeys.Keys ) {
				DataManager.DeleteFromGameData(s);
			}
		}
		managedDataKeys.Clear();
		// Wipes every PlayerPrefs entry, not only tracked keys.
		PlayerPrefs.DeleteAll();
	}
	
	
	private float timer;
    private float lastRealTime;
	
    IEnumerator Wait(float seconds) {
        timer = seconds;
        lastRealTime = Time.realtimeSinceStartup;

        while (timer > 0.0f) {
            timer -= Time.realtimeSinceStartup - lastRealTime;
            lastRealTime = Time.realtimeSinceStartup; 

            yield return null; //Don't freeze Unity
        }
    }

	public int SaveManagedDataToCloud(string cloudKey) {
		int blobCounter = 0;
		return blobCounter;
	}
	
	public int RestoreManagedDataFromCloud(string cloudKey) {
		int blobCounter = 0;
		return blobCounter;
	}
	
	// for GameData
	public static string GetDocumentsPath() {
		// The trailing slash lets callers append folder and file names directly.
		return Application.persistentDataPath + "/";
	}
	
	public static bool WriteToGameData(string data, string fileName) {
		string dataFolderPath = GetDocumentsPath() + "GameData/";
		if (!Directory.Exists(dataFolderPath))
			Directory.CreateDirectory(dataFolderPath);
		dataFolderPath += fileName;
		
		try {
			// The file layout is a checksum line from CRC32.Secure, a '\n', then the data
			// verbatim. Both readers depend on this layout.
			string crc32 = CRC32.Secure(data);
			StringBuilder sb = new StringBuilder();
			sb.Append(crc32);
			sb.Append("\n");
			sb.Append(data);
			File.WriteAllText(dataFolderPath, sb.ToString());
		} catch (System.Exception e) {
			// Write failures are logged and reported as false rather than thrown.
			Debug.LogError(e.Message);
			return false;
		}
		
		return true;
	}
	
	// returns empty string on error
	public static string ReadFromGameData(string fileName) {
		string dataFilePath = GetDocumentsPath() + "GameData/" + fileName;
		if (File.Exists(dataFilePath)) {
			// the CRC header, then the data as it was written, line breaks and all
			string[] lines = File.ReadAllText(dataFilePath).Split(new char[] { '\n' }, 2);
			string crc32 = lines[0];
			StringBuilder sb = new StringBuilder();
			for(int i = 1; i < lines.Length; i++) {
				sb.Append(lines[i]);
			}
			string data = sb.ToString();
			// Data is returned only if it matches the stored checksum.
			if(CRC32.IsValidData(data, crc32)) {
				return data;
			} else {
				if(Debug.isDebugBuild) {
					Debug.LogError("CRC32 failure");
				}
			}
		}
		return string.Empty;
	}
	
	// returns empty array on error
	public static string[] ReadFromGameDataAsLines(string fileName) {
		string dataFilePath = GetDocumentsPath() + "GameData/" + fileName;
		if (File.Exists(dataFilePath)) {
			// Lines after the header are joined with '\n' to rebuild the checksummed text. On
			// success the whole array is returned, with the checksum still at index 0.
			string[] lines = File.ReadAllLines(dataFilePath);
			string crc32 = lines[0];
			StringBuilder sb = new StringBuilder();
			for(int i = 1; i < lines.Length; i++) {
				if(i > 1) {
					sb.Append('\n');
				}
				sb.Append(lines[i]);
			}
			string data = sb.ToString();
			if(CRC32.IsValidData(data, crc32)) {
				return lines;
			} else {
				if(Debug.isDebugBuild) {
					Debug.LogError("CRC32 failure");
				}
			}
		}
		return new string[0];
	}
	
	public static bool DeleteFromGameData(string fileName) {
		string dataFilePath = GetDocumentsPath() + "GameData/" + fileName;
		if (File.Exists(dataFilePath)) {
			File.Delete(dataFilePath);
			// True only when a file existed and was deleted.
			return true;
		}
		return false;
	}
	
	public static bool GameDataExists(string fileName) {
		string dataFilePath = GetDocumentsPath() + "GameData/" + fileName;
		return File.Exists(dataFilePath);
	}
	
	public static string[] GameDataFileList() {
		string dataFolderPath = GetDocumentsPath() + "GameData/";
		if (Directory.Exists(dataFolderPath))
			return Directory.GetFiles(dataFolderPath);
		return new string[0];
	}
	
}
