/*
 * The multiplayer maps; ArenaManager turns each into its scene name.
 */
public enum LevelNames
{
	Corridor,
	Underground,
	ServerFarm
}
