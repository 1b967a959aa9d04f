/*
 * Runs one round on every client and keeps the master client in charge of when it starts and ends.
 * Awake records the scene name in the room properties on the master; JoinAndSpawn then waits for
 * the room, copies its settings into static fields, spawns the local player, and has non-master
 * clients announce themselves with the PlayerJoined RPC. The master answers each join by starting,
 * deferring or catching up the round, and ends it with EndGameOverNetwork, which leads through the
 * OnGameOver or OnGameHalted messages to GameOver. GameOver shows the kill table for the
 * intermission, then the master loads the next rotation map for everyone. The static fields keep
 * their values across those scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArenaManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Room that JoinAndSpawn joins when a non-master client reaches this scene without being in a
	/// room yet.
	/// </summary>
	public static string GameRoomName;

	/// <summary>
	/// Taken from this object in Awake and used for every RPC here, including the ones sent from
	/// static methods.
	/// </summary>
	public static PhotonView ScenePhotonView;

	public static ArenaManager instance;
	/// <summary>
	/// Read from room property "r"; currentLevel indexes it, is advanced by GetNextMap and is
	/// pushed to joining players by SyncCurrentLevel.
	/// </summary>
	public static LevelNames[] levelRotation;
	public static int currentLevel;

	public delegate void ArenaManagerHandler();
	public static event ArenaManagerHandler OnGameStart;

	public delegate void ArenaManagerStartingHandler(int secondsToGo);
	/// <summary>
	/// Raised once per countdown second with the seconds left, so a countdown of 3 gives 3, 2, 1.
	/// </summary>
	public static event ArenaManagerStartingHandler OnGameStarting;

	public delegate void ArenaManagerClockHandler(int secondsToGo);
	/// <summary>
	/// Raised every second by GameClock with the time left, and a final time with 0.
	/// </summary>
	public static event ArenaManagerClockHandler OnClockTick;

	/// <summary>
	/// These settings are overwritten from the room properties each time JoinAndSpawn runs after a
	/// scene loads.
	/// </summary>
	public static bool levelAdvancement;
	public static int minPlayersToStart;
	public static int gameStartCountdown;
	public static int maxPlayers;
	public static int maxKills;
	public static int minutesOfPlay;
	public static int intermissionTime;

	/// <summary>
	/// Static, so it outlives the scene load, and the master's JoinAndSpawn reads it to resume a
	/// round already in progress.
	/// </summary>
	public static bool gameRunning;
	/// <summary>
	/// True only while GameStart's countdown loop runs; PlayerJoined then queues new players
	/// instead of starting them.
	/// </summary>
	private bool countdownStarted;

	/// <summary>
	/// Pairs of player and kill count, highest first, built by SortPlayersByKills and drawn by
	/// OnGUI.
	/// </summary>
	private List<KeyValuePair<PhotonPlayer,int>> killTally;
	private PlayerSpawnManagerMP playerSpawnManager;
	/// <summary>
	/// Players who joined during the countdown; once the countdown ends, GameStart sends each of
	/// them StartGameOverNetwork with skipCountdown true and then clears the list.
	/// </summary>
	private List<PhotonPlayer> playersJoinedDuringCountdown;

	private GameObject localPlayerGameObject;

	/// <summary>
	/// The setter ignores objects whose PhotonView is not owned here, so only the local player is
	/// kept; several coroutines wait until this is non-null.
	/// </summary>
	public GameObject LocalPlayerGameObject {
		get { return localPlayerGameObject; }
		set {
			if(value.GetComponent<PhotonView>().isMine)
				localPlayerGameObject = value;
		}
	}

	private bool showGameOverScreen;
	private int timeRemaining;
	private Rect gameOverGUIRect;

	/// <summary>
	/// Subscribing here makes every spawned player's kill counter report to
	/// HandleKillCounterOnNumKillsChanged.
	/// </summary>
	public void Awake() {
		instance = this;
		PlayerMP.OnPlayerSpawned += HandlePlayerMPOnPlayerSpawned;
		ScenePhotonView = PhotonView.Get(this);
		playerSpawnManager = FindObjectOfType(typeof(PlayerSpawnManagerMP)) as PlayerSpawnManagerMP;
		
		// Make sure we are still connected.
		if(!PhotonNetwork.connected) {
			Application.LoadLevel("menu");
			return;
		}

		if(PhotonNetwork.isMasterClient) {
			// Prepare the room for game entry.
			Hashtable roomProperties = PhotonNetwork.room.customProperties;
			// Key "l" holds the scene currently loaded for this room.
			roomProperties["l"] = Application.loadedLevelName;
			PhotonNetwork.room.SetCustomProperties(roomProperties);
		}
	}

	void OnDestroy() {
		PlayerMP.OnPlayerSpawned -= HandlePlayerMPOnPlayerSpawned;
	}

	/// <summary>
	/// Only the master writes timeRemaining, and only the other clients overwrite theirs with the
	/// received value.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if(stream.isWriting) {
			if(PhotonNetwork.isMasterClient)
				stream.SendNext(timeRemaining);
		}
		else {
			if(!PhotonNetwork.isMasterClient)
				timeRemaining = (int)stream.ReceiveNext();
		}
	}

	void HandlePlayerMPOnPlayerSpawned(PlayerMP player)
	{
		KillCounterMP kc = player.GetComponent<KillCounterMP>();
		kc.OnNumKillsChanged += HandleKillCounterOnNumKillsChanged;
	}

	/// <summary>
	/// Any player reaching maxKills ends the round for everyone through OnKillLimitReached. For
	/// example, with maxKills 20 the twentieth kill triggers it; that counter's later kills in this
	/// scene end nothing more.
	/// </summary>
	void HandleKillCounterOnNumKillsChanged(KillCounterMP playerKillCounter)
	{
		if(playerKillCounter.Kills >= maxKills) {
			playerKillCounter.OnNumKillsChanged -= HandleKillCounterOnNumKillsChanged;
			OnKillLimitReached();
		}
	}
	
	void Start()
	{
		StartCoroutine(JoinAndSpawn());
	}

	System.Collections.IEnumerator JoinAndSpawn() 
	{
		// Resumes the message queue that LoadLevelOverNetwork paused before the load, so RPCs held
		// during the load are now dispatched.
		PhotonNetwork.isMessageQueueRunning = true;

		if(!PhotonNetwork.isMasterClient) {
			if(PhotonNetwork.room == null && !string.IsNullOrEmpty(GameRoomName))
				PhotonNetwork.JoinRoom(GameRoomName);
			
			while(PhotonNetwork.room == null) // WAIT UNTIL WE JOIN THE ROOM
				yield return 0;
		}

		// Cache the room settings.
		Hashtable roomProperties = PhotonNetwork.room.customProperties;
		// The unboxing casts throw if a key is missing, so the room must carry all eight settings.
		levelRotation = roomProperties["r"] as LevelNames[];
		gameStartCountdown = (int)roomProperties["c"];
		levelAdvancement = (bool)roomProperties["a"];
		minPlayersToStart = (int)roomProperties["s"];
		intermissionTime = (int)roomProperties["i"];
		minutesOfPlay = (int)roomProperties["t"];
		maxPlayers = (int)roomProperties["m"];
		maxKills = (int)roomProperties["k"];

		// Spawn the player.
		playerSpawnManager.Spawn();

		// On the master after a map change, gameRunning is still true from the last round, so the
		// round resumes at once with no countdown.
		if(PhotonNetwork.isMasterClient) {
			// If the game is ongoing then do the countdown.
			if(gameRunning)
				StartCoroutine(GameStart(timeRemaining, true));
		}
		else ScenePhotonView.RPC ("PlayerJoined", PhotonTargets.All, PhotonNetwork.player);
	}

	/// <summary>
	/// Starts a round locally, optionally after a countdown. With gameStartCountdown 5 it raises
	/// OnGameStarting with 5, 4, 3, 2, 1, one second apart, then fires OnGameStart. It waits for
	/// the local player before starting the clock.
	/// </summary>
	System.Collections.IEnumerator GameStart(int timer, bool skipCountdown)
	{
		// A round that is already running only adopts the given timer and skips the countdown.
		if(gameRunning) {
			timeRemaining = timer;
		}
		else if(!skipCountdown && gameStartCountdown > 0) {
			YieldInstruction second = new WaitForSeconds(1);
			
			int remaining = gameStartCountdown;
			countdownStarted = true;
			
			// Countdown.
			while(remaining > 0) {
				if(OnGameStarting != null)
					OnGameStarting(remaining);
				remaining--;
				yield return second;
			}
			countdownStarted = false;
		}

		// Notifies other components on this GameObject by message name; the static event below is
		// raised separately.
		SendMessage("OnGameStart", SendMessageOptions.DontRequireReceiver);	
		
		if(OnGameStart != null)
			OnGameStart();

		if(PhotonNetwork.isMasterClient) {
			// Only the master calls Respawn(0) on every InventoryItemMP in the scene.
			InventoryItemMP[] items = FindObjectsOfType(typeof(InventoryItemMP)) as InventoryItemMP[];
			foreach(InventoryItemMP i in items)
				i.Respawn(0);
		}

		// If a new player joined OnGameOver screen, send join request again.
		if(PhotonNetwork.isMasterClient && playersJoinedDuringCountdown != null) {
			foreach(PhotonPlayer p in playersJoinedDuringCountdown) {
				ArenaManager.ScenePhotonView.RPC("StartGameOverNetwork", p, timeRemaining, true);
			}
			playersJoinedDuringCountdown.Clear();
		}

		while(LocalPlayerGameObject == null) {
			yield return 0;
		}

		LocalPlayerGameObject.SendMessage("OnGameStart", SendMessageOptions.DontRequireReceiver);
		// Started by name so that GameOver can stop it with StopCoroutine("GameClock").
		StartCoroutine("GameClock");
		
		if(minutesOfPlay > 0)
			Invoke("GameOver", minutesOfPlay * 60);

		gameRunning = true;
	}

	/// <summary>
	/// Clearing gameRunning first makes GameOver skip the kill table and the map load.
	/// </summary>
	void OnGameHalted() {
		gameRunning = false;
		StartCoroutine(GameOver());
	}

	void OnGameOver() {
		StartCoroutine(GameOver());
	}

	/// <summary>
	/// Does the same as EndGameOverNetwork but waits for the local player first; ShowKillTally uses
	/// it for players who join during the intermission.
	/// </summary>
	System.Collections.IEnumerator EndGameLocally(bool haltedEarly) {
		gameRunning = !haltedEarly;
		
		while(LocalPlayerGameObject == null) {
			yield return 0;
		}
		
		if(LocalPlayerGameObject is GameObject) {
			if(haltedEarly) {
				LocalPlayerGameObject.SendMessage("OnGameHalted", SendMessageOptions.DontRequireReceiver);
				SendMessage("OnGameHalted", SendMessageOptions.DontRequireReceiver);
			}
			else {
				LocalPlayerGameObject.SendMessage("OnGameOver", SendMessageOptions.DontRequireReceiver);
				SendMessage("OnGameOver", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Stops the clock. If the round was running, it waits a second, sorts the kill table and
	/// counts down the intermission. Afterwards the master clears the networked objects and
	/// broadcasts the next map.
	/// </summary>
	System.Collections.IEnumerator GameOver() {
		StopCoroutine("GameClock");
		YieldInstruction second = new WaitForSeconds(1);
		
		// Game-Over screen.
		if(gameRunning) {
			// The drawing area starts 15% in from the top-left and covers 75% of the screen in
			// each direction.
			gameOverGUIRect = new Rect(Screen.width * 0.15f,Screen.height * 0.15f,Screen.width * 0.75f,Screen.height * 0.75f);

			yield return second;
			SortPlayersByKills();

			while(showGameOverScreen) {
				// The check uses the value before the decrement, so an intermissionTime of 10
				// keeps the screen up for about 11 seconds unless the master presses Continue. The
				// spent value is restored from the room properties after the next load.
				if(intermissionTime-- == 0)
					showGameOverScreen = false;
				yield return second;
			}

			if(PhotonNetwork.isMasterClient) {
				// Removes the objects created with PhotonNetwork.Instantiate before every client
				// switches scene.
				PhotonNetwork.RemoveAllInstantiatedObjects();
				ScenePhotonView.RPC("LoadLevelOverNetwork", PhotonTargets.All, GetNextMap());
			}
		}
	}

	/// <summary>
	/// Counts the round down once per second after a two-second delay, and the master ends the
	/// round for all at zero. With minutesOfPlay 5 the ticks run from 300 down to 1 and then a
	/// final 0.
	/// </summary>
	System.Collections.IEnumerator GameClock()
	{	
		timeRemaining = minutesOfPlay * 60;
		
		// Add some delay for levels to load properly.
		YieldInstruction second = new WaitForSeconds(1);
		yield return second;
		yield return second;
		
		// Loop remaining time.
		while(timeRemaining > 0) {
			// The tick passes the value before it is decremented, so the first tick reports the
			// full time.
			if(OnClockTick != null)
				OnClockTick(timeRemaining);
			timeRemaining--;
			yield return second;
		}

		if(OnClockTick != null)
			OnClockTick(timeRemaining);
		if(PhotonNetwork.isMasterClient)
			ScenePhotonView.RPC("EndGameOverNetwork", PhotonTargets.All, false);
	}

	/// <summary>
	/// Sent to all clients by each non-master client after it spawns. The master decides how to
	/// bring that player into the round, and every client shows a join notice.
	/// </summary>
	[RPC]
	void PlayerJoined(PhotonPlayer player)
	{
		if(PhotonNetwork.isMasterClient) {
			// Send over the current level.
			ScenePhotonView.RPC("SyncCurrentLevel", player, currentLevel);

			if(showGameOverScreen) {
				// If we are in the middle of the game-over screen then show the kill tally.
				ScenePhotonView.RPC("ShowKillTally", player);
			}
			else {
				// If we are in the middle of the countdown then send the join request for next go-round.
				if(countdownStarted) {
					if(playersJoinedDuringCountdown == null)
						playersJoinedDuringCountdown = new List<PhotonPlayer>();
					playersJoinedDuringCountdown.Add(player);
				}
				// Otherwise we need to catch this player up to the current level.
				else if(gameRunning)
					ScenePhotonView.RPC("StartGameOverNetwork", player, timeRemaining, true);
				// Otherwise we need to check to see if we have enough players to start game.
				else if(PhotonNetwork.room.playerCount >= minPlayersToStart)
					Invoke("LetsStartTheGame", 5);
			}
		}

		// Also show a note about joined player.
		StartCoroutine(InformLocalPlayerOfNewJoin(player.name));
	}

	/// <summary>
	/// Invoked five seconds after enough players are present; starts the round on all clients with
	/// the countdown, unless an earlier join's call already did.
	/// </summary>
	void LetsStartTheGame() {
		if(gameRunning)
			return;
		ScenePhotonView.RPC("StartGameOverNetwork", PhotonTargets.All, timeRemaining, false);
		gameRunning = true;
	}

	System.Collections.IEnumerator InformLocalPlayerOfNewJoin(string name)
	{
		while(LocalPlayerGameObject == null) {
			yield return 0;
		}
		
		LocalPlayerGameObject.SendMessage("OnNewPlayerJoined", name, SendMessageOptions.DontRequireReceiver);
	}

	[RPC]
	void SyncGameClockOverNetwork(int time) {
		timeRemaining = time;
		StartCoroutine("GameClock");
	}

	/// <summary>
	/// A haltedEarly value of true means too few players remain; clearing gameRunning then makes
	/// GameOver skip the kill table. The `is` test fails while the local player is null, so in that
	/// case nothing is sent.
	/// </summary>
	[RPC]
	void EndGameOverNetwork(bool haltedEarly) {
		gameRunning = !haltedEarly;
		
		if(LocalPlayerGameObject is GameObject) {
			if(haltedEarly) {
				LocalPlayerGameObject.SendMessage("OnGameHalted", SendMessageOptions.DontRequireReceiver);
				SendMessage("OnGameHalted", SendMessageOptions.DontRequireReceiver);
			}
			else {
				LocalPlayerGameObject.SendMessage("OnGameOver", SendMessageOptions.DontRequireReceiver);
				SendMessage("OnGameOver", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Pausing the message queue holds incoming RPCs during the load until JoinAndSpawn resumes it
	/// in the new scene.
	/// </summary>
	[RPC]
	void LoadLevelOverNetwork(string levelName) {
		showGameOverScreen = false;
		// Fix potential HUDMP bug.
		GameObject hud = GameObject.Find("HUD MP");
		if(hud is GameObject)
			Destroy(hud);

		PhotonNetwork.isMessageQueueRunning = false; // Stop syncing.
		Application.LoadLevel(levelName);
	}

	[RPC]
	void StartGameOverNetwork(int timer, bool skipCountdown)
	{
		StartCoroutine(GameStart(timer, skipCountdown));
	}

	[RPC]
	void SpawnPlayer()
	{
		playerSpawnManager.Spawn();
	}

	/// <summary>
	/// Sent to a player who joins while the kill table is up, so that player also ends the round
	/// locally.
	/// </summary>
	[RPC]
	void ShowKillTally()
	{
		StartCoroutine(EndGameLocally(false));
	}

	[RPC]
	void SyncCurrentLevel(int level) {
		currentLevel = level;
	}

	/// <summary>
	/// Pre-increments and wraps the index. With three maps and currentLevel 2, it becomes 3, which
	/// equals the length, so it resets to 0 and the first map is returned.
	/// </summary>
	public static string GetNextMap() {
		// Make sure our current map count is valid.
		if(++currentLevel == levelRotation.Length)
			currentLevel = 0;

		// Get the level based on rotation.
		LevelNames level = levelRotation[currentLevel];

		// Get the scene name.
		return GetLevelSceneName(level);
	}

	/// <summary>
	/// Any value without a case falls back to "mp-corridor".
	/// </summary>
	public static string GetLevelSceneName(LevelNames name) {
		switch(name) {
			case LevelNames.Corridor:
				return "mp-corridor";
			case LevelNames.Underground:
				return "mp-underground";
			case LevelNames.ServerFarm:
				return "mp-serverfarm";
		}

		return "mp-corridor";
	}

	/// <summary>
	/// Resets the index to 0, so the first GetNextMap call returns the second entry.
	/// </summary>
	public static LevelNames[] LevelRotation {
		set {
			levelRotation = value;
			currentLevel = 0;
		}
	}

	/// <summary>
	/// Can be called from any client; the RPC ends the round on all clients, including the caller.
	/// </summary>
	public static void OnKillLimitReached() {
		ScenePhotonView.RPC("EndGameOverNetwork", PhotonTargets.All, false);
	}

	public static void ReturnToMenu() {
		PhotonNetwork.LeaveRoom();
		
		PhotonNetwork.isMessageQueueRunning = false; // stop syncing woohooo
		Application.LoadLevel("menu");
	}

	/// <summary>
	/// Drawn only while the kill table is up. The local player's row is green, and only the master
	/// gets Continue, which ends its intermission loop so that it loads the next map for everyone.
	/// </summary>
	void OnGUI() {
		if(!showGameOverScreen || killTally == null) return;

		GUILayout.BeginArea(gameOverGUIRect);
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Kills");
		GUILayout.Label("Player");
		GUILayout.EndHorizontal();

		foreach(KeyValuePair<PhotonPlayer, int> playerKillValue in killTally) {
			GUILayout.BeginHorizontal();
			GUI.color = (playerKillValue.Key == PhotonNetwork.player) ? Color.green : Color.white;
			GUILayout.Label(playerKillValue.Value.ToString());
			GUILayout.Label(playerKillValue.Key.ToString());
			GUILayout.EndHorizontal();
		}

		if(PhotonNetwork.isMasterClient) {
			GUI.color = Color.white;
			if(GUILayout.Button("Continue", GUILayout.Height(50))) {
				showGameOverScreen = false;
			}
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	public void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		if(Debug.isDebugBuild)
			Debug.Log("ArenaManager.OnPhotonPlayerConnected: " + player);
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if(Debug.isDebugBuild)
			Debug.Log("ArenaManager.OnPlayerDisconneced: " + player);

		// A running round is halted early when the room drops below minPlayersToStart.
		if(gameRunning && PhotonNetwork.room.playerCount < minPlayersToStart)
			ScenePhotonView.RPC("EndGameOverNetwork", PhotonTargets.All, true);
	}

	public void OnDisconnectedFromPhoton()
	{
		Debug.Log("ArenaManager.OnDisconnectedFromPhoton");
		
		// Remote Hosts - Return to Menu on ANY Disconnect Reason which is not Clean
		Application.LoadLevel("menu");
	}

	public void OnLeftRoom()
	{
		if(Debug.isDebugBuild)
			Debug.Log("ArenaManager.OnLeftRoom (local)");
	}

	public void OnMasterClientSwitched(PhotonPlayer player)
	{
		if(Debug.isDebugBuild)
			Debug.Log("ArenaManager.OnMasterClientSwitched: " + player);
	}

	/// <summary>
	/// Each player's kill count is read from the KillCounterMP on the child "Player" of a scene
	/// object named after that player; a player who has no such object yet is left out.
	/// </summary>
	private void SortPlayersByKills() {
		// Create current kills list.
		killTally = new List<KeyValuePair<PhotonPlayer,int>>(PhotonNetwork.room.playerCount);
		foreach(PhotonPlayer player in PhotonNetwork.playerList) {
			if(player is PhotonPlayer && GameObject.Find(player.name) is GameObject)
			killTally.Add(new KeyValuePair<PhotonPlayer,int>(player, GameObject.Find(player.name).transform.FindChild("Player").GetComponent<KillCounterMP>().Kills));
		}

		// Order descending
		var sortedOrders = killTally.OrderByDescending(item => item.Value);
		killTally = sortedOrders.ToList();
		showGameOverScreen = true;
	}
}
