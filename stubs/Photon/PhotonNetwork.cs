// Stand-in for Photon PUN (classic), the multiplayer game server and its client library: PhotonNetwork, offline in one process.
// One local player, who is the master client of every room it is in. Connecting succeeds at once; rooms are made and joined
// here and stay listed while someone is in them, until the client disconnects. Callbacks go out as messages to every script,
// at once, within the call. Other clients exist only as the host side plays them: Join puts one in the local player's room,
// InstantiateFor brings in what it made, and what the local client sends them is kept in sent.
// The state lives as long as the engine world: the "PhotonMono" object holds it, and when a new world clears the old one the
// object's OnDestroy puts everything back to disconnected.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	static PhotonHandler s_handler;
	static bool s_connected;
	static bool s_insideLobby;
	static bool s_messageQueueRunning = true;
	static Room s_room;
	static List<Room> s_rooms = new List<Room>();
	static List<GameObject> s_instantiated = new List<GameObject>();
	static PhotonPlayer s_player = new PhotonPlayer(1);
	static int s_lastPlayerId = 1;

	// the RPCs sent to the other players of the room, oldest first
	internal static List<SentRpc> sent = new List<SentRpc>();

	// set while PhotonNetwork.Instantiate copies a prefab, read by the PhotonViews of the copy
	internal static bool s_spawning;
	internal static PhotonPlayer s_spawnOwner;
	internal static object[] s_spawnData;

	public static bool connected { get { return s_connected; } }
	public static Room room { get { return s_room; } }
	public static PhotonPlayer player { get { return s_player; } }
	public static bool isMasterClient { get { return s_room != null; } }
	public static PhotonPlayer[] playerList
	{
		get
		{
			var list = new List<PhotonPlayer>();
			if (s_room == null) return list.ToArray();
			list.Add(s_player);
			list.AddRange(s_room.m_others);
			return list.ToArray();
		}
	}
	internal static int othersCount { get { return s_room != null ? s_room.m_others.Count : 0; } }

	public static string playerName
	{
		get { return s_player.name; }
		set
		{
			Handler();
			s_player.name = value;
		}
	}

	// offline nothing comes in over the network, so holding the queue holds nothing back
	public static bool isMessageQueueRunning
	{
		get { return s_messageQueueRunning; }
		set
		{
			Handler();
			s_messageQueueRunning = value;
		}
	}

	public static void ConnectUsingSettings(string gameVersion)
	{
		if (s_connected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected.");
			return;
		}
		Handler();
		s_connected = true;
		SendMonoMessage("OnConnectedToPhoton");
		JoinLobby();
	}

	public static void Disconnect()
	{
		if (!s_connected) return;
		if (s_room != null)
		{
			LeaveRoomCleanup();
			SendMonoMessage("OnLeftRoom");
		}
		s_connected = false;
		s_insideLobby = false;
		s_rooms.Clear();
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	// the visible rooms, each with only the properties its creator chose to list in the lobby
	public static RoomInfo[] GetRoomList()
	{
		var list = new List<RoomInfo>();
		if (!s_insideLobby) return list.ToArray();
		foreach (Room r in s_rooms)
		{
			if (!r.visible) continue;
			var listed = new Hashtable();
			foreach (string key in r.m_propsListedInLobby)
				if (r.customProperties.ContainsKey(key)) listed[key] = r.customProperties[key];
			list.Add(new RoomInfo(r.name, r.playerCount, r.maxPlayers, r.open, r.visible, listed));
		}
		return list.ToArray();
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!s_connected || s_room != null)
		{
			Debug.LogError("CreateRoom failed. Client is not connected or is already in a room.");
			return;
		}
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		if (FindRoom(roomName) != null)
		{
			SendMonoMessage("OnPhotonCreateRoomFailed");
			return;
		}
		var r = new Room(roomName, maxPlayers, isOpen, isVisible, customRoomProperties != null ? new Hashtable(customRoomProperties) : new Hashtable(), propsToListInLobby ?? new string[0]);
		s_rooms.Add(r);
		s_room = r;
		s_insideLobby = false;
		SendMonoMessage("OnCreatedRoom");
		SendMonoMessage("OnJoinedRoom");
	}

	public static void JoinRoom(string roomName)
	{
		if (!s_connected || s_room != null)
		{
			Debug.LogError("JoinRoom failed. Client is not connected or is already in a room.");
			return;
		}
		Room r = FindRoom(roomName);
		if (r == null || !r.open || (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers))
		{
			SendMonoMessage("OnPhotonJoinRoomFailed");
			return;
		}
		s_room = r;
		s_insideLobby = false;
		SendMonoMessage("OnJoinedRoom");
	}

	// leaving destroys what this client made with Instantiate, then the client is back in the lobby
	public static void LeaveRoom()
	{
		if (s_room == null) return;
		LeaveRoomCleanup();
		SendMonoMessage("OnLeftRoom");
		JoinLobby();
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Instantiate(prefabName, position, rotation, group, null);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		return Spawn(prefabName, position, rotation, s_player, data);
	}

	// host side: another client comes into the local player's room
	internal static PhotonPlayer Join(string name)
	{
		var other = new PhotonPlayer(++s_lastPlayerId);
		other.name = name;
		s_room.m_others.Add(other);
		SendMonoMessage("OnPhotonPlayerConnected", other);
		return other;
	}

	// host side: what that client instantiated arrives here
	internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		return Spawn(prefabName, position, rotation, owner, null);
	}

	// a scene object belongs to no player; the master client controls it
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		return Spawn(prefabName, position, rotation, null, data);
	}

	public static void Destroy(GameObject targetGo)
	{
		PhotonView view = targetGo == null ? null : targetGo.GetComponent<PhotonView>();
		if (view == null || !view.isMine)
		{
			Debug.LogError("Failed to Destroy " + targetGo + ": it has no PhotonView or is not controlled by this client.");
			return;
		}
		s_instantiated.Remove(targetGo);
		Object.Destroy(targetGo);
	}

	public static void RemoveAllInstantiatedObjects()
	{
		if (!isMasterClient)
		{
			Debug.LogError("Couldn't call RemoveAllInstantiatedObjects as only the master client is allowed to call this.");
			return;
		}
		DestroyInstantiated();
	}

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner, object[] data)
	{
		if (s_room == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		bool wasSpawning = s_spawning;
		PhotonPlayer oldOwner = s_spawnOwner;
		object[] oldData = s_spawnData;
		s_spawning = true;
		s_spawnOwner = owner;
		s_spawnData = data;
		GameObject go;
		try
		{
			go = (GameObject)Object.Instantiate(prefab, position, rotation);
			// views on objects that start inactive get their id now, as part of this instantiation
			foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true)) v.Assign();
		}
		finally
		{
			s_spawning = wasSpawning;
			s_spawnOwner = oldOwner;
			s_spawnData = oldData;
		}
		s_instantiated.Add(go);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(s_player, go.GetComponent<PhotonView>()), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	static Room FindRoom(string roomName)
	{
		return s_rooms.Find(r => r.name == roomName);
	}

	static void JoinLobby()
	{
		s_insideLobby = true;
		SendMonoMessage("OnJoinedLobby");
		SendMonoMessage("OnReceivedRoomListUpdate");
	}

	static void LeaveRoomCleanup()
	{
		DestroyInstantiated();
		if (s_room.m_others.Count == 0) s_rooms.Remove(s_room);
		s_room = null;
		sent.Clear();
	}

	static void DestroyInstantiated()
	{
		foreach (GameObject go in s_instantiated)
			if (go != null) Object.Destroy(go);
		s_instantiated.Clear();
	}

	// as PUN does: the message goes once to every object that holds a script
	static void SendMonoMessage(string methodName, object value = null)
	{
		var done = new HashSet<GameObject>();
		foreach (MonoBehaviour mb in Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			if (!done.Add(mb.gameObject)) continue;
			if (value == null) mb.gameObject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			else mb.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	static void Handler()
	{
		if (s_handler != null) return;
		var go = new GameObject("PhotonMono");
		Object.DontDestroyOnLoad(go);
		s_handler = go.AddComponent<PhotonHandler>();
	}

	// the world that held the connection is gone: a fresh one starts disconnected
	internal static void Reset(PhotonHandler handler)
	{
		if (!ReferenceEquals(handler, s_handler)) return;
		s_handler = null;
		s_connected = false;
		s_insideLobby = false;
		s_messageQueueRunning = true;
		s_room = null;
		s_rooms.Clear();
		s_instantiated.Clear();
		sent.Clear();
		s_player = new PhotonPlayer(1);
	}
}

// the object that carries the connection for as long as the world lasts (kept over level loads)
internal class PhotonHandler : MonoBehaviour
{
	void OnDestroy() { PhotonNetwork.Reset(this); }
}
