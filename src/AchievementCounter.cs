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

	// the count goes on from the saved total
	public override void Unpack (string data)
	{
		base.Unpack (data);
		valueCount = gloryData.data;
	}
}
