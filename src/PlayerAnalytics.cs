/*
 * Writes a text log of player events (health, armor, invincibility, death, level and kit use) plus
 * periodic position samples to a file under the documents path, echoing lines to the console in
 * debug builds. Awake subscribes to Player and Stats events only if the component starts enabled,
 * and it can top up the kits. OnEnable opens the shared log file once, and OnDisable stops the
 * sampling. Each event handler logs the current position first, then its own line tagged with time
 * and scene name.
 */
using UnityEngine;
using VirtualGoodsFramework;
using System;
using System.IO;

[RequireComponent (typeof(Stats))]
[RequireComponent (typeof(Player))]
public class PlayerAnalytics : MonoBehaviour 
{
	public bool		consoleLogging = true;
	
	public bool 	infiniteBuffs = true;
	
	public bool 	captureTransform = true;
	public float	captureTransformRate = 1.0f;
	
	/// <summary>
	/// Static, so every instance shares one writer, created on the first OnEnable. AutoFlush pushes
	/// each line to the file as soon as it is written.
	/// </summary>
	private static FileStream fileStream;
	private static StreamWriter streamWriter;
		
	private Player 	player;
	private Stats	stats;
	
	private Transform	me;
	
	private void Awake() 
	{
		// If the component starts disabled, it makes no subscriptions and no top-up, and enabling
		// it later does not add them.
		if (enabled) {
			player 	= GetComponent<Player>();
			stats	= GetComponent<Stats>();
			
			me = transform;
			
			if (infiniteBuffs) {
				// Tops each kit up to 999 through session counts. Owning 5 adds 994; at 999 or
				// more nothing is added.
				int healthKitQuantity = 999 - player.HealthKitQuantity;
				if (healthKitQuantity > 0) {
					player.AddHealthKit(healthKitQuantity);
				}
				
				int armorKitQuantity = 999 - player.ArmorKitQuantity;
				if (armorKitQuantity > 0) {
					player.AddArmorKit(armorKitQuantity);
				}
				
				int stimKitQuantity = 999 - player.StimKitQuantity;
				if (stimKitQuantity > 0) {
					player.AddStimKit(stimKitQuantity);
				}				
			}
		
			player.OnVitalityKitUsed 	+= HandlePlayerOnVitalityKitUsed;
			player.OnLevelChanged 		+= HandlePlayerOnLevelChanged;
			
			stats.OnHealthChanged 		+= HandleStatsOnHealthChanged;
			stats.OnArmorChanged 		+= HandleStatsOnArmorChanged;
			stats.OnInvinsibleChanged 	+= HandleStatsOnInvinsibleChanged;
			stats.OnDied 				+= HandleStatsOnDied;
		}
	}
	
	private void Start() 
	{
	}
	
	private void OnEnable() 
	{
		if (fileStream == null) {
			// The file name uses the current UTC file time. FileMode.CreateNew fails if that name
			// already exists, and the GameData folder must already exist.
			fileStream = new FileStream(String.Format("{0}/GameData/playeranalytics-{1}.log", DataManager.GetDocumentsPath(), DateTime.Now.ToFileTimeUtc()), FileMode.CreateNew);
			streamWriter = new StreamWriter(fileStream);
			streamWriter.AutoFlush = true;
		}
		

		if (captureTransform) {
			// The first sample comes after captureTransformRate seconds, then one every
			// captureTransformRate seconds. Sampling restarts on each enable.
			InvokeRepeating("CaptureTransform", captureTransformRate, captureTransformRate);
		}
	}
	
	private void OnDisable() 
	{
		CancelInvoke("CaptureTransform");
	}
	
	private void CaptureTransform() 
	{
		Vector3 position = me.position;
		
		// Lines look like "[time, scene] position:x,y,z".
		Log(String.Format("[{0}, {1}] position:{2},{3},{4}", Time.time, Application.loadedLevelName, position.x, position.y, position.z));	
	}
		
	private void HandleStatsOnHealthChanged(Stats stats, float newValue)
	{
		CaptureTransform();
		
		Log(String.Format("[{0}, {1}] health:{2}", Time.time, Application.loadedLevelName, newValue));	
	}

	private void HandleStatsOnDied(Stats stats)
	{
		CaptureTransform();
		
		Log(String.Format("[{0}, {1}] death:{2}", Time.time, Application.loadedLevelName, stats.health));	
	}
	
	private void HandleStatsOnArmorChanged (Stats stats, float newValue)
	{
		CaptureTransform();
		
		Log(String.Format("[{0}, {1}] armor:{2}", Time.time, Application.loadedLevelName, newValue));	
	}
	
	private void HandleStatsOnInvinsibleChanged (Stats stats, bool newValue)
	{
		CaptureTransform();
		
		Log(String.Format("[{0}, {1}] invinsible:{2}", Time.time, Application.loadedLevelName, newValue));	
	}
	
	private void HandlePlayerOnLevelChanged (Player player, int newValue)
	{
		CaptureTransform();
		
		Log(String.Format("[{0}, {1}] level:{2}", Time.time, Application.loadedLevelName, newValue));	
	}
	
	private void HandlePlayerOnVitalityKitUsed(VitalityKitType type)
	{
		CaptureTransform();
		
		Log(String.Format("[{0}, {1}] kit:{2}", Time.time, Application.loadedLevelName, type.ToString().ToLower()));	
	}
	
	public void Log(string message) 
	{
		if (Debug.isDebugBuild && consoleLogging) {
			Debug.Log(message);	
		}
			
		// Needs the writer that OnEnable creates.
		streamWriter.WriteLine(message);
	}

}
