using System.Collections;

/// <summary>
/// State persist.
/// </summary>
public class StatePersist: Persistable 
{
	// class version of persisted state
	public int xmlVersion = 1;

	public string identity = "Me";	/* character node identity */

	public Hashtable mechanics = null;

	public StatePersist()
	{

	}

#region ACCESSOR METHODS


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
				mechanics = new Hashtable( value + 1 );
		}
	}

	/// <summary>
	/// Sets the mechanics data by mechanics id (this based data).
	/// </summary>
	/// <param name="id">mechanics data parameters</param>
	/// <param name="data">mechanics data</param>
	public void SetMechanicsData( string id, string data )
	{
		if ( mechanics != null )
		{
			if ( mechanics.ContainsKey( id ) )
			{
				mechanics[id] = data;
			}
			else
			{
				mechanics.Add( id, data );
			}
		}
	}

	/// <summary>
	/// Gets the mechanics data by id (this based data).
	/// </summary>
	/// <returns>The mechanics data.</returns>
	/// <param name="id">mechanics data parameters</param>
	public string GetMechanicsData( string id )
	{
		return (mechanics != null && mechanics.Contains(id)) ? (string)mechanics[id] : string.Empty;
	}
#endregion


#region PERSISTENCE METHODS

	/// <summary>
	/// Gets the identifier from this objects hash code.
	/// </summary>
	/// <returns>The identifier.</returns>
	public virtual string GetId()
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
		persister.WriteStartObject( GetId(), typeof(StatePersist) );
		persister.WriteIntValue("xmlVersion", xmlVersion );
		persister.WriteValue( "identity", identity );
		if ( mechanics != null && mechanics.Count > 0 )
		{
			persister.WriteBoolValue("hasMechanics", true); // there is mechanics data
			string[] mechanicsData = new string[ mechanics.Count ];
			int index = 0;
			foreach( string key in mechanics.Keys )
			{
				mechanicsData[index] = key + ":" + (string)mechanics[key];
				index++;
			}
			persister.WriteStringArray( "mechanics", mechanicsData );
		}
		else
		{
			persister.WriteBoolValue("hasMechanics", false);
		}
		persister.WriteEndObject();
	}

	/// <summary>
	/// Unpersist the specified unpersister.
	/// Called by the Unpersist.Read() method when begining de-persistence.
	/// </summary>
	/// <param name="unpersister">unpersister object.</param>
	public void Unpersist( Unpersister unpersister )
	{
		unpersister.ReadStartObject(typeof(StatePersist));
		xmlVersion = unpersister.ReadIntValue( "xmlVersion" );
		identity = unpersister.ReadValue( "identity" );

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
	}

#endregion
}
