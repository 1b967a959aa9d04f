/*
 * Tracks a single-shot achievement. Awake creates the GloryData record. Any ProcessData call marks
 * the record awarded and notifies the GloryManager. Pack and Unpack move the record to and from
 * its encoded string. Awake must run first, because only Value checks gloryData for null.
 */
using UnityEngine;
using System;

public class Achievement : Glory
{
	protected GloryTracker.GloryData gloryData;
	
	public Achievement()
		: base()
	{

	}

	protected override void Awake ()
	{
		base.Awake ();
		type = Glory.Type.Achievement;
		gloryData = new GloryTracker.GloryData();
		gloryData.id = id;
	}

	public override long Value 
	{
		get {
			return gloryData != null ? gloryData.data : (long)0;
		}
	}

	public override string SocialNotification {
		get {
			return (displayName.Length > 0) ? "was just awarded the achievement " + displayName : string.Empty;
		}
	}	

	public override object GetData ()
	{
		return (gloryData.data);
	}

	protected override void AwardHandler()
	{
		gloryManager.NotifyAchiementAward( this );
	}

	public override void ProcessData (object data )
	{
		// The passed data is ignored, and the stored value is set to -1 before the award.
		gloryData.Update( -1 );
		gloryData.Award();
		Award( true );
		if ( saveOnChange )
		{
			SaveToLocal ();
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
			gloryData = new GloryTracker.GloryData();
			throw new System.Exception("corrupted achievement data: " + id );
		}
	}
}
