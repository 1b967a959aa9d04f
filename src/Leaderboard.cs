/*
 * A leaderboard glory that adds every reported amount to a running total and awards after each
 * update.
 */
using System;
using UnityEngine;

public class Leaderboard : Achievement
{
	public bool silent = false;
	public int absoluteMaximum = 0;

	protected override void Awake()
	{
		base.Awake();
		
		type = Type.Leaderboard;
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
		this.gloryManager.NotifyLeaderboardAward(this, this.silent);
	}
	
	public override void ProcessData(object data)
	{
		long score = this.gloryData.data;
		
		// Adds rather than replaces: a total of 40 plus data 10 stores 50. Awards stop once the
		// prior total has reached absoluteMaximum.
		long latest = score + (int)data;
		gloryData.Update(latest);
			
		if (this.absoluteMaximum > 0)
		{
			if (score < this.absoluteMaximum)
				Award(false);
		}
		else
			Award(false);
		
		if(saveOnChange)
		this.SaveToLocal();
	}
}
