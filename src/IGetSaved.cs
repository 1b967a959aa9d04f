/*
 * An object that GameSaveManager saves and loads with the player's progress.
 */
public interface IGetSaved
{
	void Save();
	void Load();
}
