/*
 * A high-score glory that keeps the highest integer reported and awards each new best through
 * NotifyHighScoreAward.
 */
using System;
using UnityEngine;

public class HighScore : Achievement
{
    public int absoluteMaximum = 0;

	protected override void Awake()
	{
		base.Awake();
		
		type = Type.HighScore;
		permitReAward = true;
	}
	
	public override string SocialNotification 
	{
		get {
			if (displayName.Length > 0)
				return "just earned a new high score of " + this.gloryData.data + " on " + displayName;
			else
				return String.Empty;
		}
	}
	
	protected override void AwardHandler()
	{
		gloryManager.NotifyHighScoreAward(this);
	}
	
	public override void ProcessData(object data)
	{
		int incomingHighScore = (int)data;
		long existinHighScore = this.gloryData.data;
		
		// Only improvements count. With absoluteMaximum 1000 and a stored 1200, a new 1500 is
		// stored but not awarded.
		if (incomingHighScore > existinHighScore)
		{
			gloryData.Update(incomingHighScore);
			
			if (this.absoluteMaximum > 0)
			{
				if (existinHighScore < this.absoluteMaximum)
					Award(false);
			}
			else
				Award(false);
			
		}
		
		// Saves whether or not the score changed.
		if (saveOnChange)
			this.SaveToLocal();
	}
}
