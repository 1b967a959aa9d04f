public class AchievementCounter : Achievement
{
	protected long valueCount = 0;

	public AchievementCounter()
		: base()
	{

	}

	public override void ProcessData (object data )
	{
		valueCount += (int)data;
		gloryData.Update( valueCount );
		if ( saveOnChange )
		{
			SaveToLocal ();
		}
	}
}
