/*
 * Keeps a registry of Glory items by id and by group name, routes incoming progress data to them,
 * and reports their awards. Game code reaches the manager through the lazily located instance,
 * registers each Glory with AddGlory, then feeds progress through UpdateGlory or
 * UpdateSharedGlory. Award handlers, such as those in HighScore and Leaderboard, call back into
 * the Notify methods, which pick a display mode from the running platform and then message custom
 * listeners, do nothing for GameCenter, or log. Persistence is delegated to each Glory: loading
 * happens in Start unless set to Manual, and saving happens on pause or quit when data has changed
 * and the matching flag is on.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Manages persistance and anticipated interactions 
 */
public class GloryManager : MonoBehaviour
{
	/// <summary>
	/// Message names sent through SendMessage to custom listeners when the display mode is Custom;
	/// each listener receives the Glory as the argument.
	/// </summary>
	public const string OnAchievementAward = "OnAchievementAward";
	public const string OnLeaderboardAward = "OnLeaderboardAward";
	public const string OnHighScoreAward = "OnHighScoreAward";
	
	/// <summary>
	/// Checked in Awake; when true the manager's GameObject survives scene loads, and its registry
	/// survives with it.
	/// </summary>
	public bool dontDestroyOnLoad = true;
	/// <summary>
	/// PlayerPrefs key erased by ResetAll.
	/// </summary>
	public string persistKey = "glory";
	
	public enum LocalLoadWhen { Manual, Start }
	/// <summary>
	/// The Start value makes the Start method call LoadFromLocal; Manual leaves loading to game
	/// code.
	/// </summary>
	public LocalLoadWhen whenToLoadFromLocal = LocalLoadWhen.Start;
	
	public bool saveOnApplicationQuit = true;
	public bool saveOnApplicationPause = true;
	
	private static GloryManager mInstance = null;
	
	/// <summary>
	/// Quiet logs awards, Custom forwards them to the custom listeners, and GameCenter does nothing
	/// inside the Notify methods.
	/// </summary>
	public enum DisplayMode { Quiet, Custom, GameCenter }
	public DisplayMode displayModeEditor;
	public DisplayMode displayModePC;
	public DisplayMode displayModeMac;
	public DisplayMode displayModeWeb;
	public DisplayMode displayModeIDevice = DisplayMode.GameCenter;
	
	/// <summary>
	/// Registry keyed by Glory id; AddGlory allows each id only once.
	/// </summary>
	private Dictionary<string, Glory> glories = new Dictionary<string, Glory>(32);
	/// <summary>
	/// Maps a group name to its member list; UpdateSharedGlory sends one piece of data to every
	/// member.
	/// </summary>
	private Dictionary<string, List<Glory>> groups = new Dictionary<string, List<Glory>>(4);
	private List<GameObject> customListeners = new List<GameObject>(4);
	private bool autoSavingEnabled = false;
	/// <summary>
	/// Set whenever a Glory accepts data; the pause and quit handlers save only when it is set.
	/// </summary>
	private bool dirty = false;
	
	public AudioClip defaultAudioClip = null;

	public delegate void GloryManagerAchievementHandler(string achievementId);
	/// <summary>
	/// Raised by NotifyAchiementAward for each achievement award, whatever the display mode.
	/// </summary>
	public static event GloryManagerAchievementHandler OnAchievementAwarded;
	
	#region init
	void Awake()
	{
		if (this.dontDestroyOnLoad)
			DontDestroyOnLoad(this.gameObject);
	}

	void Start()
	{
		if (this.whenToLoadFromLocal == LocalLoadWhen.Start)
			LoadFromLocal();
	}
	
	public static GloryManager instance
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed manager as null, so a later
			// access searches the scene again; if none is found this logs and returns null.
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(GloryManager)) as GloryManager;
				if (mInstance == null)
					Debug.Log("Could not locate a GloryManager object. You have to have exactly one GloryManager in the scene.");
			}
			return mInstance;
		}
	}
	#endregion
		
	#region save-restore
	public bool LoadFromLocal()
	{	
		bool status = true;
		// Iterates over a copied array rather than the live dictionary values, so a change to the
		// registry during the loop does not break enumeration.
		Glory[] items = new Glory[glories.Values.Count];
		glories.Values.CopyTo(items, 0);

		foreach (Glory glory in items)
			status &= glory.LoadFromLocal();

		return status;
	}
		
	public bool SaveToLocal()
	{	
		bool status = true;

		// Every Glory is saved even after an earlier one fails.
		foreach (Glory glory in glories.Values)
			status &= glory.SaveToLocal();

		return status;
	}
	#endregion
	
	#region auto-save
	void OnApplicationPause()
	{
		if(this.dirty && this.saveOnApplicationPause)
			this.SaveToLocal();
	}
	
	void OnApplicationQuit()
	{
		if(this.dirty && this.saveOnApplicationQuit)
			this.SaveToLocal();
	}
	#endregion

	#region custom listeners
	public void AddCustomListenter(GameObject listener)
	{
		if (this.customListeners == null)
			this.customListeners = new List<GameObject>(4);

		this.customListeners.Add(listener);
		if (Application.isEditor) Debug.Log("custom listener added to glory manager: " + listener.name);
	}
	#endregion
	
	#region registration
	public void AddGlory(Glory glory)
	{		
		// A duplicate id is reported, and the new Glory is neither stored nor added to any group.
		if (glories.ContainsKey(glory.id))
			Debug.LogError("glory manager already contains glory by this id: " + glory.id);
		else
		{
			// if it's set to auto-default then use the glory managers default audio
			if (glory.revertToDefaultAudio && glory.audioClip == null)
				glory.audioClip = this.defaultAudioClip;
			
			glories.Add(glory.id, glory);

			if (Application.isEditor)
				Debug.Log("glory registered with manager: " + glory.id);


			// add glory to relevent groups
			foreach (string grp in glory.groups)
			{
				// make sure they didn't send us an empty string
				if (grp.Length > 0)
				{
					// group doesn't exist, create it
					if (!groups.ContainsKey(grp))
						groups.Add(grp, new List<Glory>(4));

					// add glory to group, if not already there
					if (!groups[grp].Contains(glory))
					{
						groups[grp].Add(glory);

						if (Application.isEditor)
							Debug.Log("glory registered with group: (" + glory.id + ") " + grp);
					}
				}
			}
		}
	}
	
	public void RemoveGlory(Glory glory)
	{
		// Tolerates a Glory that was never registered; the group lists are cleaned using the
		// Glory's own group names.
		if (glories.ContainsKey(glory.id))
			glories.Remove(glory.id);

		foreach (string grp in glory.groups)
			if (groups.ContainsKey(grp) && groups[grp].Contains(glory))
				groups[grp].Remove(glory);

		if (Application.isEditor)
			Debug.Log("removed glory from manager: " + glory.id);
	}
	#endregion
	
	#region lookup
	public Glory GetGloryById(string id)
	{
		if (glories.ContainsKey(id))
			return glories[id];
		
		return null;
	}
	#endregion
	
	#region update
	public void UpdateGlory(string id, object data)
	{
		if (glories.ContainsKey(id))
		{
			Glory glory = glories[id];
			// Awarded items ignore further data and do not mark the manager dirty; an unknown id
			// only warns, and only in the editor.
			if (!glory.IsAwarded)
			{
				glory.AcceptData(data);
				this.dirty = true;
			}
		}
		else if (Application.isEditor)
			Debug.LogWarning("glory item does not exist. id = " + id);
	}
	public object GetGloryData(string id)
	{
		// Stays null when the id is not registered.
		object result = null;
		
		if (glories.ContainsKey(id))
		{
			Glory glory = glories[id];
			result = glory.GetData();
		}
		else if (Application.isEditor)
			Debug.LogWarning("glory item does not exist. id = " + id);
		
		return result;
	}

	public void UpdateSharedGlory(string grp, object data)
	{
		if (groups.ContainsKey(grp))
		{
			// The same data object is passed to each unawarded member in list order.
			foreach (Glory glory in groups[grp])
				if (!glory.IsAwarded)
				{
					glory.AcceptData(data);
					this.dirty = true;
				}
		}
		else if (Application.isEditor)
			Debug.LogWarning("glory group does not exist.  group = " + grp);
	}
	#endregion
	
	#region handlers
	public void NotifyAchiementAward(Glory glory)
	{
		if (glory.GloryType == Glory.Type.Achievement)
		{			
			DisplayMode displayMode = DisplayMode.Quiet;
			// Maps the running platform to its configured mode; any platform not listed keeps
			// Quiet, which falls to the default branch and logs.
			switch(Application.platform)
			{
				case RuntimePlatform.OSXPlayer:
					displayMode = displayModeMac;
					break;
				case RuntimePlatform.WindowsPlayer:
					displayMode = displayModePC;
					break;
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
					displayMode = displayModeWeb;
					break;
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					displayMode = displayModeEditor;
					break;
			}
				
			switch (displayMode)
			{
			case DisplayMode.Custom:
				// DontRequireReceiver lets listeners that have no handler for the message be
				// skipped without an error.
				foreach (GameObject obj in this.customListeners)
					obj.SendMessage(GloryManager.OnAchievementAward, glory, SendMessageOptions.DontRequireReceiver);
				break;
			case DisplayMode.GameCenter:
				break;
			default:
				Debug.Log("[achievement] " + glory.id);
				break;
			}
			
			// The null check avoids invoking an event that has no subscribers.
			if (OnAchievementAwarded != null)
				OnAchievementAwarded(glory.id);
		}
		else
			Debug.LogError("glory is not an achievement type");
	}
	#endregion
	
	#region leaderboard support
	public void NotifyLeaderboardAward(Glory glory, bool silent)
	{
		if (glory.GloryType == Glory.Type.Leaderboard)
		{			
			DisplayMode displayMode = DisplayMode.Quiet;
			// Same platform mapping as for achievements; the logging branch also prints the
			// Glory's Value.
			switch(Application.platform)
			{
				case RuntimePlatform.OSXPlayer:
					displayMode = displayModeMac;
					break;
				case RuntimePlatform.WindowsPlayer:
					displayMode = displayModePC;
					break;
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
					displayMode = displayModeWeb;
					break;
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					displayMode = displayModeEditor;
					break;
			}
				
			switch (displayMode)
			{
			case DisplayMode.Custom:
				foreach (GameObject obj in this.customListeners)
					obj.SendMessage(GloryManager.OnLeaderboardAward, glory, SendMessageOptions.DontRequireReceiver);
				break;
			case DisplayMode.GameCenter:
				break;
			default:
				Debug.Log("[leaderboard] " + glory.id + ", " + glory.Value);
				break;
			}
		}
		else
			Debug.LogError("glory is not an leaderboard type");
	}
	#endregion
	
	#region high-score support
	public void NotifyHighScoreAward(Glory glory)
	{
		if (glory.GloryType == Glory.Type.HighScore)
		{			
			DisplayMode displayMode = DisplayMode.Quiet;
			// Same platform mapping as for achievements; unlisted platforms log the id and Value.
			switch(Application.platform)
			{
				case RuntimePlatform.OSXPlayer:
					displayMode = displayModeMac;
					break;
				case RuntimePlatform.WindowsPlayer:
					displayMode = displayModePC;
					break;
				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
					displayMode = displayModeWeb;
					break;
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					displayMode = displayModeEditor;
					break;
			}
				
			switch (displayMode)
			{
			case DisplayMode.Custom:
				foreach (GameObject obj in this.customListeners)
					obj.SendMessage(GloryManager.OnHighScoreAward, glory, SendMessageOptions.DontRequireReceiver);
				break;
			case DisplayMode.GameCenter:
				break;
			default:
				Debug.Log("[highscore] " + glory.id + ", " + glory.Value);
				break;
			}
		}
		else
			Debug.LogError("glory is not a high score type");
	}
	#endregion
	
	public void ResetAll()
	{
		// Only the PlayerPrefs entry under persistKey is deleted; in-memory glory state is left as
		// it is.
		PlayerPrefs.DeleteKey(this.persistKey);
	}
}
