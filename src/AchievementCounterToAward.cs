/// <summary>
/// This class awards an achievement after incremental data reaches the specified
/// target
/// </summary>
public class AchievementCounterToAward : AchievementCounter
{
	public int targetValue;
	
	public AchievementCounterToAward()
		: base()
	{
		
	}
	
	public override void ProcessData (object data )
	{
		valueCount += (int)data;
		gloryData.Update( valueCount );
		if ( valueCount >= targetValue )
		{
			gloryData.Award();
			Award ( true );
		}
		if ( saveOnChange )
		{
			SaveToLocal ();
		}
	}
}
