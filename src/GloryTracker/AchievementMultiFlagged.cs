/*
 * Implements an achievement that is won once a set of separate flags has all been raised. Each
 * ProcessData call passes an int index, and that index's bit is set in MultiFlaggedGloryData.
 * After each call the low numFlags bits are checked; when every one is set, the record and the
 * Glory are awarded. The record, including the flag mask, is packed to and restored from a
 * colon-separated string with an MD5 hex string after each number.
 */
using System;
using System.Text;

/// <summary>
/// This class implements an achievement based on multiple flagged occurrences of specific data,
/// like a boss battle for instance. The key to the data is the received index. ProcessData must
/// accept data that is an int representing the data index.
/// </summary>
public class AchievementMultiFlagged : Glory
{
	/// <summary>
	/// Count of low bits that must all be set; with 0 the loop never runs, so the first ProcessData
	/// call awards.
	/// </summary>
	public int numFlags = 0;

	protected GloryTracker.MultiFlaggedGloryData gloryData;

	public AchievementMultiFlagged()
		: base()
	{

	}

	protected override void Awake ()
	{
		base.Awake ();
		type = Glory.Type.Achievement;
		gloryData = new  GloryTracker.MultiFlaggedGloryData();
		gloryData.id = id;
	}

	public override long Value 
	{
		get {
			return gloryData != null ? gloryData.data : (long)0;
		}
	}

	protected override void AwardHandler()
	{
		gloryManager.NotifyAchiementAward( this );
	}


	public override void ProcessData (object data )
	{
		// The cast throws InvalidCastException unless data is a boxed int.
		int index = (int)data;

		gloryData.Award( index );

		// check for all flags
		long check = gloryData.flaggedAwarded;

		bool flag = true;
		for (int i = 0; i < numFlags; i++ ) 
		{
			// check needed to support up to 32 flags in the long. 
			if ( (((uint)check >> i) & 1) == 0 )
			{
				flag = false;
				break;
			}
		}

		if ( flag )
		{
			gloryData.Award();
			Award( true );
		}

		if ( saveOnChange )
		{
			SaveToLocal ();
		}
	}

	public override string SocialNotification {
		get {
			return (displayName.Length > 0) ? "was just awarded the achievement " + displayName : string.Empty;
		}
	}	

	public override string Pack ()
	{
		return gloryData.Encode();
	}

	public override void Unpack (string data)
	{
		if ( gloryData.Decode(data) )
		{
			IsAwarded = gloryData.awarded;
		}
		else
		{
			gloryData = new GloryTracker.MultiFlaggedGloryData();
			throw new System.Exception("corrupted achievement data: " + id );
		}
	}
}

namespace GloryTracker
{
	/// <summary>
	/// This class extends GloryData for storing multi-flagged achievments.
	/// </summary>
	[System.Serializable]
	public class MultiFlaggedGloryData : GloryData
	{
		public long flaggedAwarded = 0;

		public virtual void Award( int index )
		{
			// Only the low five bits of index choose the bit, so indexes 0 to 31 map to bits 0 to
			// 31 and index 33 sets bit 1 again.
			flaggedAwarded |= 1U << (index & 0x1F);
			awardedOn = DateTime.Now.ToFileTimeUtc();
		
			stale = true;
		}

		/// <summary>
		/// The string is rebuilt only after Award or Update has set stale; otherwise the cached
		/// persist value is returned.
		/// </summary>
		public override string Encode ()
		{
			if ( stale )
			{
				StringBuilder encoding = new StringBuilder( awarded.ToString() );
				encoding.Append(":");
				encoding.Append( flaggedAwarded.ToString() );
				encoding.Append(":");
				encoding.Append( Secure( flaggedAwarded ) );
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
		
		/// <summary>
		/// persist takes the input even if a hash check fails, and stale is cleared only when all
		/// four values match their hashes; parse errors return false.
		/// </summary>
		public override bool Decode (string str)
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
				flaggedAwarded = Convert.ToInt64(parsed[1]);
				secure &= IsValidData(flaggedAwarded, parsed[2]);
				
				data = Convert.ToInt64(parsed[3]);
				secure &= IsValidData(data, parsed[4]);
				
				updatedOn = Convert.ToInt64(parsed[5]);
				secure &= IsValidData(updatedOn, parsed[6]);

				awardedOn = Convert.ToInt64(parsed[7]);
				secure &= IsValidData(awardedOn, parsed[8]);
				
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
