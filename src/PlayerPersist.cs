using UnityEngine;
using System.Collections;

/// <summary>
/// Player persist.
/// </summary>
public class PlayerPersist: Persistable
{
	// class version of persisted state
	public int xmlVersion = 1;

	public string playerName = "Player";

	/*
	 * persist NOT user visible state here
	 */
	public bool gameInProgress = false;
	
	public Hashtable mechanics = null;
	
	public Hashtable achievements = null;
	
	public Hashtable achievementsAwarded = null;

	
	/*
	 * persist user visible state here
	 */
	public bool muteMusic = false;
	
	public float musicVolume = 0.5f;
	
	public bool muteEffects = false;
	
	public float effectsVolume = 1.0f;
	
	public bool vibration = true;
	
	public int textureQuality = 0;
	
	public int effectsQuality = 0;
	
	/// <summary>
	/// Resets the player data.
	/// </summary>
	public void Reset( string key )
	{
		DataManager.instance.DeleteKey(key);
	}

#region ACCESSOR METHODS

	/// <summary>
	/// Gets or sets flag that indicates if a game in progress.
	/// </summary>
	/// <value>True or false.</value>
	public bool GameInProgress 
	{
		get {
			return gameInProgress;
		}
		set {
			gameInProgress = value;
		}
	}

	/// <summary>
	/// Gets or sets the number of mechanics persisted.
	/// </summary>
	/// <value>Number of mechanics.</value>
	public int NumMechanics
	{
		get {
			return (mechanics != null) ? mechanics.Count : 0;
		}
		set {
			if ( value > 0 )
			{
				mechanics = new Hashtable( value + 1 );
			}
		}
	}

	/// <summary>
	/// Sets the mechanics data by mechanics id (this based data).
	/// </summary>
	/// <param name="id">mechanics id</param>
	/// <param name="data">mechanics data</param>
	public void SetMechanicsData( string id, string data )
	{
		if ( mechanics != null )
		{
			if ( mechanics.Contains( id ) )
			{
				mechanics[id] = data;
			}
			else
			{
				mechanics.Add(id, data);
			}
		}
	}

	public void SetMechanicsData( string id, int data )
	{
		if ( mechanics != null )
		{
			if ( mechanics.Contains( id ) )
			{
				mechanics[id] = data;
			}
			else
			{
				mechanics.Add(id, data);
			}
		}
	}

	/// <summary>
	/// Gets the mechanics data by mechanics id (this based data).
	/// </summary>
	/// <returns>The mechanics data.</returns>
	/// <param name="id">mechanics id</param>
	public string GetMechanicsData( string id )
	{
		if ( mechanics != null && mechanics.Contains( id ) )
		{
			return mechanics[id].ToString();
		}
		return string.Empty;
	}

	/// <summary>
	/// Gets or sets the number of achievements persisted.
	/// </summary>
	/// <value>The number of achievements.</value>
	public int NumAchievements
	{
		get {
			return (achievements != null) ? achievements.Count : 0;
		}
		set {
			if ( value > 0 )
			{
				achievements = new Hashtable( value + 1 );
				achievementsAwarded = new Hashtable( value + 1 );
			}
		}
	}
	
	/// <summary>
	/// Sets the achievement data by achievement id (this based data).
	/// </summary>
	/// <param name="id">achievement data parameters</param>
	/// <param name="data">achievement data</param>
	public void SetAchievementData( string id, string data )
	{
		if ( achievements != null )
		{
			if ( achievements.Contains( id ) )
			{
				achievements[id] = data;
			}
			else
			{
				achievements.Add( id, data );
				achievementsAwarded.Add( id, false );
			}
		}
	}

	/// <summary>
	/// Gets the achievement data by achievement id (this based data).
	/// </summary>
	/// <returns>The achievement data.</returns>
	/// <param name="id">achievement data parameters</param>
	public string GetAchievementData( string id )
	{
		return (achievements != null && achievements.Contains(id)) ? (string)achievements[id] : string.Empty;
	}

	/// <summary>
	/// Awards an achievement.
	/// </summary>
	/// <param name="id">achievement data parameters</param>
	public void AwardAchievement( string id )
	{
		if ( achievementsAwarded != null )
		{
			achievementsAwarded[id] = true;
		}
	}
	
	/// <summary>
	/// Determines if an achievement has been previously awarded.
	/// </summary>
	/// <returns><c>true</c>, if achievement awarded, <c>false</c> otherwise.</returns>
	/// <param name="id">achievement data parameters</param>
	public bool IsAchievementAwarded( string id )
	{
		return (achievementsAwarded != null && achievementsAwarded.Contains(id)) ? (bool)achievementsAwarded[id] : false;
	}
#endregion


#region PERSISTENCE METHODS
	/// <summary>
	/// Gets the identifier from this objects hash code.
	/// </summary>
	/// <returns>The identifier.</returns>
	public string GetId()
	{
		return this.GetHashCode().ToString();
	}

	/// <summary>
	/// Persist the specified persister.
	/// Called by the Persist.Write() method when begining persistence.
	/// </summary>
	/// <param name="persister">persister object.</param>
	public void Persist( Persister persister )
	{
		persister.WriteStartObject( GetId(), typeof(PlayerPersist) );
		persister.WriteIntValue("xmlVersion", xmlVersion );
		persister.WriteValue( "playerName", playerName );
		persister.WriteBoolValue( "gameInProgress", gameInProgress );
		if ( mechanics != null && mechanics.Count > 0 )
		{
			persister.WriteBoolValue("hasMechanics", true); // there is mechanics data
			string[] mechanicsData = new string[ mechanics.Count ];
			int index = 0;
			foreach ( string key in mechanics.Keys )
			{
				mechanicsData[index] = key + ":" + mechanics[key].ToString();
				index++;
			}
			persister.WriteStringArray( "mechanics", mechanicsData );
		}
		else
		{
			persister.WriteBoolValue("hasMechanics", false); // there is no mechanics data
		}
		
		if ( achievements != null && achievements.Count > 0 )
		{
			persister.WriteBoolValue("hasAchievements", true);
			string[] achievementData = new string[ achievements.Count ];
			int index = 0;
			foreach( string key in achievements.Keys )
			{
				achievementData[index] = key + ":" + (string)achievements[key];
				index++;
			}
			persister.WriteStringArray( "achievements", achievementData );
			
			string[] achievementsAwardedData = new string[ achievementsAwarded.Count ];
			index = 0;
			foreach( string key in achievementsAwarded.Keys )
			{
				achievementsAwardedData[index] = key + ":" + (bool)achievementsAwarded[key];
				index++;
			}
			persister.WriteStringArray( "achievementsAwarded", achievementsAwardedData );
		}
		else
		{
			persister.WriteBoolValue("hasAchievements", false);
		}

		persister.WriteBoolValue("muteMusic", muteMusic );
		persister.WriteFloatValue("musicVolume", musicVolume );
		persister.WriteBoolValue("muteEffects", muteEffects );
		persister.WriteFloatValue("effectsVolume", effectsVolume );
		persister.WriteIntValue("textureQuality", textureQuality );
		persister.WriteIntValue("effectsQuality", effectsQuality );
		persister.WriteBoolValue( "vibration", vibration );
		persister.WriteEndObject();
	}
	
	/// <summary>
	/// Unpersist the specified unpersister.
	/// Called by the Unpersist.Read() method when begining de-persistence.
	/// </summary>
	/// <param name="unpersister">unpersister object.</param>
	public void Unpersist( Unpersister unpersister )
	{
		unpersister.ReadStartObject( typeof( PlayerPersist) );
		xmlVersion = unpersister.ReadIntValue( "xmlVersion" );
		playerName = unpersister.ReadValue( "playerName" );
		gameInProgress = unpersister.ReadBoolValue("gameInProgress");
		bool hasMechanics = unpersister.ReadBoolValue("hasMechanics");
		if ( hasMechanics )
		{
			string[] mechanicsData = unpersister.ReadStringArray("mechanics");
			mechanics = new Hashtable( mechanicsData.Length + 1 );
			foreach( string data in mechanicsData )
			{
				string[] parsed = data.Split(new char[] { ':' }, 2);
				mechanics.Add( parsed[0], parsed[1] );
			}
		}
		bool hasAchievements = unpersister.ReadBoolValue("hasAchievements");
		if ( hasAchievements )
		{
			string[] achievementData = unpersister.ReadStringArray("achievements");
			achievements = new Hashtable( achievementData.Length + 1 );
			foreach( string data in achievementData )
			{
				string[] parsed = data.Split(new char[] { ':' }, 2);
				achievements.Add( parsed[0], parsed[1] );
			}
			
			string[] achievementsAwardedData = unpersister.ReadStringArray("achievementsAwarded");
			achievementsAwarded = new Hashtable( achievementsAwardedData.Length + 1 );
			foreach( string data in achievementsAwardedData )
			{
				string[] parsed = data.Split(':');
				achievementsAwarded.Add( parsed[0], System.Convert.ToBoolean( parsed[1] ) );
			}
		}
		muteMusic = unpersister.ReadBoolValue("muteMusic");
		musicVolume = unpersister.ReadFloatValue("musicVolume");
		muteEffects = unpersister.ReadBoolValue("muteEffects");
		effectsVolume = unpersister.ReadFloatValue("effectsVolume");
		textureQuality = unpersister.ReadIntValue("textureQuality" );
		effectsQuality = unpersister.ReadIntValue("effectsQuality" );
		vibration = unpersister.ReadBoolValue( "vibration" );
	}
#endregion
}
