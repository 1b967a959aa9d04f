/*
 * The multiplayer lobby of the menu. Shown by MenuController, it connects to Photon and lists a "new game"
 * row and one LobbyRoomItem row per open room; their LobbyRoomButtons call CreateGame or JoinGame. A new
 * room carries the round settings ArenaManager reads from its properties. Once in a room, the menu shows
 * its loading screen and the arena level the room is on is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Lobby : MonoBehaviour
{
	public MenuController menuController;
	public string gameVersion = "1.0";
	
	public UIDraggablePanel draggablePanel;
	public GameObject referenceItem;
	public float itemHeight;
	public float itemSpacing;
	public float itemStartY;
	
	// Settings of a created room, read back by ArenaManager.JoinAndSpawn.
	public LevelNames[] levelRotation = { LevelNames.Corridor, LevelNames.Underground, LevelNames.ServerFarm };
	public int gameStartCountdown = 5;
	public bool levelAdvancement = true;
	public int minPlayersToStart = 2;
	public int intermissionTime = 10;
	public int minutesOfPlay = 5;
	public int maxPlayers = 8;
	public int maxKills = 20;
	
	private bool isShown;
	
	private readonly List<LobbyRoomItem> items = new List<LobbyRoomItem>();
	
	private void Awake()
	{
		referenceItem.SetActive( false );
	}
	
	/// <summary>
	/// With connection true, showing connects to Photon and hiding disconnects; MenuController hides
	/// with false before loading the arena, which needs the connection.
	/// </summary>
	public void Show( bool show, bool connection )
	{
		isShown = show;
		
		if( connection )
		{
			if( show == false )
			{
				PhotonNetwork.Disconnect();
			}
			else if( PhotonNetwork.connected == false )
			{
				if( string.IsNullOrEmpty( PhotonNetwork.playerName ) )
					PhotonNetwork.playerName = "Player " + Random.Range( 1, 1000 );
				
				PhotonNetwork.ConnectUsingSettings( gameVersion );
			}
		}
		
		if( show )
		{
			ListRooms();
		}
		else
		{
			foreach( LobbyRoomItem item in items )
			{
				foreach( Collider c in item.colliders )
					c.enabled = false;
			}
		}
	}
	
	public void CreateGame()
	{
		Hashtable roomProperties = new Hashtable();
		roomProperties["r"] = levelRotation;
		roomProperties["c"] = gameStartCountdown;
		roomProperties["a"] = levelAdvancement;
		roomProperties["s"] = minPlayersToStart;
		roomProperties["i"] = intermissionTime;
		roomProperties["t"] = minutesOfPlay;
		roomProperties["m"] = maxPlayers;
		roomProperties["k"] = maxKills;
		
		ArenaManager.GameRoomName = string.Format( "{0}'s game", PhotonNetwork.playerName );
		ArenaManager.LevelRotation = levelRotation;
		// The static outlives the last room; a new one has no round running until its players are in.
		ArenaManager.gameRunning = false;
		
		PhotonNetwork.CreateRoom( ArenaManager.GameRoomName, true, true, maxPlayers, roomProperties, new string[] { "k", "t" } );
	}
	
	public void JoinGame( RoomInfo room )
	{
		ArenaManager.GameRoomName = room.name;
		
		PhotonNetwork.JoinRoom( room.name );
	}
	
	private void OnReceivedRoomListUpdate()
	{
		ListRooms();
	}
	
	private void OnJoinedRoom()
	{
		StartCoroutine( LoadArena() );
	}
	
	private IEnumerator LoadArena()
	{
		// Hides the lobby after half a second and fades the loading screen in.
		menuController.PrepareToLoadMultiplayerGame();
		
		yield return new WaitForSeconds( 1.5f );
		
		// "l" is the scene the master has loaded for the room; a room just created has none yet.
		Hashtable roomProperties = PhotonNetwork.room.customProperties;
		string levelName = roomProperties["l"] as string;
		if( string.IsNullOrEmpty( levelName ) )
			levelName = ArenaManager.GetLevelSceneName( ( roomProperties["r"] as LevelNames[] )[ 0 ] );
		
		// ArenaManager.JoinAndSpawn resumes the queue in the arena.
		PhotonNetwork.isMessageQueueRunning = false;
		Application.LoadLevel( levelName );
	}
	
	private void ListRooms()
	{
		foreach( LobbyRoomItem item in items )
			Destroy( item.gameObject );
		items.Clear();
		
		float currentY = itemStartY;
		
		AddItem( null, currentY );
		foreach( RoomInfo room in PhotonNetwork.GetRoomList() )
		{
			currentY -= itemHeight + itemSpacing;
			AddItem( room, currentY );
		}
		
		draggablePanel.ResetPosition();
	}
	
	private void AddItem( RoomInfo room, float y )
	{
		GameObject go = Instantiate( referenceItem, Vector3.zero, Quaternion.identity ) as GameObject;
		go.transform.parent = draggablePanel.transform;
		go.transform.localPosition = new Vector3( 0f, y, 0f );
		go.transform.localScale = Vector3.one;
		go.SetActive( true );
		
		LobbyRoomItem item = go.GetComponent<LobbyRoomItem>();
		
		LobbyRoomButton button = item.button.GetComponent<LobbyRoomButton>();
		button.lobby = this;
		button.room = room;
		
		if( room == null )
		{
			go.name = "new game";
			item.titleLabel.text = "NEW GAME";
			item.playerInfoLabel.text = string.Format( "UP TO {0} PLAYERS", maxPlayers );
			item.descriptionLabel.text = string.Format( "{0} KILLS OR {1} MINUTES", maxKills, minutesOfPlay );
			item.buttonLabel.text = "CREATE";
		}
		else
		{
			go.name = room.name;
			item.titleLabel.text = room.name;
			item.playerInfoLabel.text = string.Format( "{0}/{1} PLAYERS", room.playerCount, room.maxPlayers );
			item.descriptionLabel.text = string.Format( "{0} KILLS OR {1} MINUTES", room.customProperties["k"], room.customProperties["t"] );
			item.buttonLabel.text = "JOIN";
		}
		
		foreach( Collider c in item.colliders )
			c.enabled = isShown;
		
		items.Add( item );
	}
}
