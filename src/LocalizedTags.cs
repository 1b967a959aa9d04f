// The tag ids of the string tables that LocalizationManager loads from Resources/<language>:
// each value is the key of one text, the same in every language. 0 is no tag, so a Localized
// left without one shows LocalizationManager.brokenText.
public static class LocalizedTags
{
	public enum Text
	{
		Play = 1,
		NewGame = 2,
		Armory = 3,
		Multiplayer = 4,
		Options = 5,
		Help = 6,
		Back = 7,
	}
}
