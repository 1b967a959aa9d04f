// Stand-in for Photon PUN (classic), the multiplayer game server and its client library: PhotonPlayer, RoomInfo and Room,
// offline in one process. Besides the local player there are only those the host side plays; a room keeps its custom
// properties (a Hashtable whose values stay the very objects that were put in, such as an enum array) for as long as the
// client stays connected.
using System.Collections;
using System.Collections.Generic;

public class PhotonPlayer
{
	internal PhotonPlayer(int id)
	{
		ID = id;
		name = "";
	}

	public int ID { get; private set; }
	public string name { get; internal set; }

	public override string ToString() { return name; }
}

// a room as the lobby lists it
public class RoomInfo
{
	internal RoomInfo(string name, int playerCount, int maxPlayers, bool open, bool visible, Hashtable customProperties)
	{
		this.name = name;
		m_playerCount = playerCount;
		this.maxPlayers = maxPlayers;
		this.open = open;
		this.visible = visible;
		this.customProperties = customProperties;
	}

	int m_playerCount;

	public string name { get; private set; }
	public virtual int playerCount { get { return m_playerCount; } }
	public int maxPlayers { get; private set; }
	public bool open { get; private set; }
	public bool visible { get; private set; }
	public Hashtable customProperties { get; private set; }
}

public class Room : RoomInfo
{
	internal string[] m_propsListedInLobby;
	internal List<PhotonPlayer> m_others = new List<PhotonPlayer>();

	internal Room(string name, int maxPlayers, bool open, bool visible, Hashtable customProperties, string[] propsListedInLobby)
		: base(name, 0, maxPlayers, open, visible, customProperties)
	{
		m_propsListedInLobby = propsListedInLobby;
	}

	// the local player while he is in it, and the other clients the host side put in
	public override int playerCount { get { return (PhotonNetwork.room == this ? 1 : 0) + m_others.Count; } }

	// merges the given properties into the room's; a key set to null is removed
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		foreach (DictionaryEntry e in new Hashtable(propertiesToSet))
		{
			if (e.Value == null) customProperties.Remove(e.Key);
			else customProperties[e.Key] = e.Value;
		}
	}
}
