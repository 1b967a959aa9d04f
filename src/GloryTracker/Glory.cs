using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

namespace GloryTracker
{
	/// <summary>
	/// This class stores in memory, persistent, glory data
	/// </summary>
	[Serializable]
	public class GloryData
	{
		public string id;
		public bool awarded = false;
		public long data = 0;
		public long updatedOn = 0;
		public long awardedOn = 0;

		protected string persist = null;
		public bool stale = true;

		public GloryData ()
		{
		
		}
	
		protected static string Secure(long data)
		{
			// create a crytpo pass since the save data can be altered manually
			MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
			byte[] hash = Encoding.ASCII.GetBytes( data.ToString() );
			hash = MD5.ComputeHash(hash);
			string ret = string.Empty;
			for(int i = 0; i < hash.Length; i++)
			{
				ret += hash[i].ToString("x2").ToLower();
			}
			return ret;
		}
	
		protected static bool IsValidData( long data, string security )
		{
			string crypto = Secure( data );
			return crypto == security;
		}
	
		
		public virtual void Update( long data )
		{
			this.data = data;
			updatedOn = DateTime.Now.ToFileTimeUtc();
			stale = true;
		}
		
		public virtual void Award()
		{
			awarded = true;
			awardedOn = DateTime.Now.ToFileTimeUtc();
		
			stale = true;
		}

		public virtual string Encode ()
		{
			if ( stale )
			{
				StringBuilder encoding = new StringBuilder( awarded.ToString() );
				encoding.Append(":");
				encoding.Append( data.ToString() );
				encoding.Append(":");
				encoding.Append( Secure( data ) );
				encoding.Append(":");
				encoding.Append( updatedOn.ToString() );
				encoding.Append(":");
				encoding.Append( Secure( updatedOn ) );
				encoding.Append(":");
				encoding.Append( awardedOn.ToString() );
				encoding.Append(":");
				encoding.Append( Secure( awardedOn ) );

				persist = encoding.ToString();

				stale = false;
			}

			return persist;
		}
		
		public virtual bool Decode (string str)
		{
			string[] parsed = str.Split(':');
			
			if ( parsed.Length < 7 )
			{
				return false;
			}
			
			try
			{
				persist = str;
				bool secure = true;
				
				awarded = Convert.ToBoolean(parsed[0]);
				data = Convert.ToInt64(parsed[1]);
				secure &= IsValidData(data, parsed[2]);
				updatedOn = Convert.ToInt64(parsed[3]);
				secure &= IsValidData(updatedOn, parsed[4]);
				awardedOn = Convert.ToInt64(parsed[5]);
				secure &= IsValidData(awardedOn, parsed[6]);
				
				if ( secure )
				{
					stale = false;
				}
				return secure;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

}

#region GLORY_BASE_CLASS

/// <summary>
/// This is the parent class for Achievements, HighScore, Trophies, etc...
/// </summary>
[RequireComponent (typeof (GloryManager))]
public abstract class Glory : MonoBehaviour, Persistable
{
	/// <summary>
	/// Glory id corresponds to the data key for lifetime completion checks
	/// </summary>
	public string id;
	
	/// <summary>
	/// Groups that the achievement id belongs to.
	/// </summary>
	public string[] groups;
	
	/// <summary>
	/// Some Glorys can only be awarded once.
	/// If this is true, the Glory object can be "awarded" more than once, each time its in scene
	/// </summary>
	public bool permitReAward = false;
	
	/// <summary>
	/// What is the type
	/// </summary>
	public enum Type { NotSpecified = 0, Achievement, HighScore, Leaderboard }
	protected Type type = Type.NotSpecified;
	
	/// <summary>
	/// The cloud platform id for this glory. It can be:
	/// iOS = GameCenter ID
	/// Android = Google Play ID
	/// </summary>
	public string cloudPlatformId;
	
	/// <summary>
	/// Player facing display name
	/// </summary>
	public string displayName;
	
	/// <summary>
	/// Texture icon
	/// </summary>
	public Texture icon = null;
	
	/// <summary>
	/// Player facing description
	/// </summary>
	public string description;
	
	/// <summary>
	/// Points for the Glory
	/// </summary>
	public int score = 0;
	
	/// <summary>
	/// The AudioClip to play when the achievement is awarded
	/// </summary>
	public AudioClip audioClip;
	
	/// <summary>
	/// Messasge that will be sent to this gameobject when the achievement is awarded
	/// </summary>
	public string messageToSendOnAward;
	
	/// <summary>
	/// Prefab to be instantiated when achievement is registered.
	/// It will be instantiated as a child of this game object.
	/// Make sure this game object has no parent prefab reference.
	/// </summary>
	public string prefabPath;
	
	private GameObject prefabInstance = null;

	/// <summary>
	/// The Glory Manager for this scene
	/// </summary>
	protected GloryManager gloryManager;
	
	private bool isAwarded = false;

	protected object data = null;

	private string persistKey;

	// whether or not to auto save achievement data when accepting data
	// set to false before calling AcceptData if you do not want to save
	public bool saveOnChange = true;

	public bool revertToDefaultAudio = true;

	protected Glory()
	{

	}
	
	protected virtual void Awake()
	{
		// register with the scene's GloryManager
		gloryManager = GloryManager.instance;
		gloryManager.AddGlory( this );
		persistKey = "glory-" + id;
	}
	


	/// <summary>
	/// The type of Glory this is
	/// </summary>
	/// <value>The type.</value>
	public Type GloryType
	{
		get {
			return type;
		}
	}

	public virtual bool IsAwarded
	{
		get {
			return isAwarded && !permitReAward;
		}
		set {
			isAwarded = value;
		}
	}

	/// <summary>
	/// Called by owner to update glory state
	/// </summary>
	public void Spawn ()
	{
		// Spawn, if available, our prefab as a child of this Glory	
		if ( prefabPath.Length > 0 )
		{
			GameObject prefabObject = (GameObject)Resources.Load( prefabPath );
			if ( prefabObject != null )
			{
				prefabInstance = Instantiate( prefabObject, transform.position, Quaternion.identity ) as GameObject;
				prefabInstance.transform.parent = transform;
			}
		}
		
		
	}

	public void Destroy ()
	{
		if ( prefabInstance )
		{
			Destroy( this );
			Destroy( prefabInstance );
		}
	}


	/// <summary>
	/// Get the notification string that should match
	/// to the user notification on the social
	/// service.
	/// </summary>
	public virtual string SocialNotification 
	{
		get {
			return string.Empty;
		}
	}

	/// <summary>
	/// Accept the specified data and process it as needed.
	/// </summary>
	/// <param name="data">Data</param>
	public virtual void AcceptData( object data )
	{
		this.data = data;
		ProcessData(data);
	}

	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <returns>The data.</returns>
	public virtual object GetData()
	{
		return data;
	}

	/// <summary>
	/// Award this glory
	/// </summary>
	/// <returns><c>true</c> if this instance award; otherwise, <c>false</c>.</returns>
	protected virtual bool Award(bool flagAsAwarded)
	{
		if ( IsAwarded )
		{
			return false;
		}
		
		IsAwarded = flagAsAwarded;
		
		// play audio clip on awarding
		if ( audioClip != null )
		{
			AudioSource.PlayClipAtPoint( audioClip, Camera.main.transform.position );
		}

		AwardHandler();
		
		// send message if needed on awarding
		if (messageToSendOnAward.Length > 0)
		{
			gameObject.BroadcastMessage(messageToSendOnAward, this);
		}
		
		// remove from the GloryManagers parent object
		if ( IsAwarded && !permitReAward)
		{
			gloryManager.RemoveGlory( this );
			Destroy();
		}
		
		return true;
	}

	/// <summary>
	/// Reset the glory progress
	/// </summary>
	public virtual void ResetGlory()
	{
		if ( saveOnChange )
		{
			SaveToLocal ();
		}
	
	}

	protected virtual void AwardHandler()
	{
		// empty base
	}

#region PROCESS DATA
	/// <summary>
	/// Processing a Glory means that the Glory data is accepted
	/// </summary>
	/// <param name="data">Data</param>
	public abstract void ProcessData (object data);
	
	/// <summary>
	/// Gets the progress.
	/// </summary>
	/// <value>The progress.</value>
	public abstract long Value 
	{
		get;
	}
	
#endregion
	
#region PERSISTENT STATE

	public bool LoadFromLocal()
	{
		if ( !Unpersister.Read( this, persistKey ) )
		{
			Persister.Write( this, persistKey );
			if ( Application.isEditor )
				Debug.Log( "wrote initial " + persistKey + " data to persistence." );
			if ( !Unpersister.Read( this, persistKey ) )
			{
				Debug.LogError("critical error with creating and loading initial glory data!");
				return false;
			}
		}
		else
		{
			if ( Application.isEditor )
				Debug.Log( "read " + persistKey + " data from persistence." );
		}
		return true;
	}
	
	public bool SaveToLocal()
	{
		if ( !Persister.Write( this, persistKey ) )
		{
			Debug.LogError("critical error with saving glory data!");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Pack this instance.
	/// Called by the Persist() method.
	/// </summary>
	public abstract string Pack();
	
	/// <summary>
	/// Unpack the specified data.
	/// Called by the Unpersist() method.
	/// </summary>
	public abstract void Unpack( string data );
	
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
	/// This function is called by the Persistent.Write() method when starting persistence.
	/// </summary>
	/// <param name="persister">persister object.</param>
	public void Persist( Persister persister )
	{
		persister.WriteStartObject( GetId(), typeof(Glory) );
		
		// call our abstract Pack() method
		string str = Pack();
		persister.WriteValue( id, str );
		persister.WriteEndObject();
	}
	
	/// <summary>
	/// Unpersist the specified unpersister.
	/// This function is called by the Unpersistent.Read() method when starting persistence.
	/// </summary>
	/// <param name="unpersister">unpersister object.</param>
	public void Unpersist ( Unpersister unpersister )
	{
		unpersister.ReadStartObject(typeof(Glory));
		
		// call our abstract Unpack() method
		Unpack( unpersister.ReadValue( id ) );
		if ( IsAwarded && !permitReAward )
		{
			// if this Glory has been awarded, remove from the GloryManager. No need
			// to track, display in scene.
			gloryManager.RemoveGlory( this );
		}
		else
		{
			// if this glory has not been awarded, check if the prefab needs to be
			// spawned.
			Spawn ();
		}
	}
#endregion
}
#endregion // END GLORY_BASE CLASS
