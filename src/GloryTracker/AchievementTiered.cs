/*
 * Implements a tiered achievement: a running count grows with each ProcessData call, and each tier
 * in achievements is won when the count reaches its target. Awake sorts the tiers by target.
 * ProcessData awards at most one tier per call and records it as a bit in
 * TieredGloryData.tierAwarded, keyed by sorted position. The Glory is flagged awarded once every
 * tier bit is set. The count and tier mask persist through the same hashed colon-separated
 * encoding as the other achievement records.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GloryTracker
{

	/// <summary>
	/// Tiered achievement data.
	/// </summary>
	[Serializable]
	public class TieredAchievementData
	{
		/// <summary>
		/// Used as the SortedList key in Awake, so two tiers with the same target make Add throw.
		/// </summary>
		public int target;
		public string cloudPlatformId;
		public string displayName;
		public Texture icon = null;
		public string description;
		public int score = 0;
		public string messageToSendOnAward;
		
		public TieredAchievementData()
		{
			
		}
		
		public override string ToString ()
		{
			return displayName;
		}
	}

	/// <summary>
	/// This class extends GloryData for storing tiered achievement.
	/// </summary>
	[Serializable]
	public class TieredGloryData : GloryData
	{
		public long tierAwarded = 0;
		
		public virtual void Award( int index )
		{
			// The bit index is the tier's position in target order, masked to 0 to 31.
			tierAwarded |= 1U << (index & 0x1F);
			awardedOn = DateTime.Now.ToFileTimeUtc();
			
			stale = true;
		}
		
		public override string Encode ()
		{
			if ( stale )
			{
				StringBuilder encoding = new StringBuilder( awarded.ToString() );
				encoding.Append(":");
				encoding.Append( tierAwarded.ToString() );
				encoding.Append(":");
				encoding.Append( Secure( tierAwarded ) );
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
				tierAwarded = Convert.ToInt64(parsed[1]);
				secure &= IsValidData(tierAwarded, parsed[2]);
			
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

#region ACHIEVEMENT_TIERED_CLASS

public class AchievementTiered : Glory
{
	public GloryTracker.TieredAchievementData[] achievements;

	/// <summary>
	/// The number of hits for the achievement.
	/// </summary>
	protected int valueCount = 0;

	protected GloryTracker.TieredGloryData gloryData;

	/// <summary>
	/// Tiers ordered by ascending target; Values[i] gives the position i used for tierAwarded bits.
	/// </summary>
	protected SortedList<int, GloryTracker.TieredAchievementData> sortedByTarget;

	/// <summary>
	/// Position in the unsorted achievements array of the tier awarded last, used by
	/// SocialNotification and AwardIndex.
	/// </summary>
	private int awardIndex;

	public AchievementTiered()
		: base()
	{


	}

	public override void ResetGlory ()
	{
		valueCount = 0;
		base.ResetGlory ();
	}

	protected override void Awake ()
	{
		base.Awake ();
		type = Glory.Type.Achievement;
		gloryData = new GloryTracker.TieredGloryData();
		gloryData.id = id;

		sortedByTarget = new SortedList<int, GloryTracker.TieredAchievementData>( achievements.Length );
		foreach ( GloryTracker.TieredAchievementData ach in achievements )
		{
			sortedByTarget.Add( ach.target, ach );
		}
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

	/**
	 * Test the accepted data for achievement tier awards
	 */
	public override void ProcessData ( object data )
	{
		valueCount += (int)data;
		gloryData.Update( valueCount );

		// find the first unawarded tiered achievement that this new data kicks in for
		GloryTracker.TieredAchievementData selectedAchievement = null;
		bool found = false;
		int count = sortedByTarget.Count;
		// Scans from the highest target down and stops at the first tier that is reached but not
		// yet awarded. For targets 10, 50 and 100 with a count of 60 and no bits set, i = 2 fails
		// the target test and i = 1 passes, so bit 1 is set; the tier at 10 waits for a later
		// call.
		for ( int i = (count - 1); i >= 0; i-- )
		{
			selectedAchievement = sortedByTarget.Values[i];
			if ( (valueCount >= selectedAchievement.target) && 
			    (((gloryData.tierAwarded >> i) & 1) == 0) )
			{
				//find the index in the array
				for ( int j = 0; j < achievements.Length; j++ )
				{
					// Compared by reference, so the array index of the chosen tier is found even
					// when the array order differs from target order.
					if ( achievements[j] == selectedAchievement )
					{
						awardIndex = j;
						gloryData.Award( i );
						found = true;
						break;
					}
				}
				
				break;
			}
		}

		// confirm award	

		if ( selectedAchievement != null && found )
		{


			// confirm that this is a complete award
			bool complete = true;
			// Every bit from 0 to count - 1 must be set before Award is passed true; a partial
			// tier still runs the audio, notification and message steps in Award.
			for ( int i = (count - 1); i >= 0; i-- )
			{
				if ( (((gloryData.tierAwarded >> i) & 1) == 0) )
				{
					complete = false;
					break;
				}
			}

			// flag as completed
			Award( complete );

			// send custom messages if needed for the tier award
			if ( selectedAchievement.messageToSendOnAward.Length > 0 )
			{
				// Sent in addition to the Glory-wide message, with the tier data as its argument.
				this.gameObject.BroadcastMessage( selectedAchievement.messageToSendOnAward, selectedAchievement );
			}
		}

		if ( saveOnChange )
		{
			SaveToLocal ();
		}

	}

	public override string SocialNotification {
		get {
			return (achievements[awardIndex].displayName.Length > 0) ? "was just awarded the achievement " + achievements[awardIndex].displayName : string.Empty;
		}
	}	

	public int AwardIndex {
		get {
			return awardIndex;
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
			// Restores the running count so later ProcessData calls add to the saved total rather
			// than to zero.
			valueCount = (int)gloryData.data;
		}
		else
		{
			Debug.LogError( "corrupted achievement data: " + id );
			gloryData = new GloryTracker.TieredGloryData();
			throw new System.Exception("corrupted achievement data: " + id );
		}
	}

	
}
#endregion // ACHIEVEMENT_TIERED_CLASS
