/*
 * The arena's items, in the order of ItemSpawnManager's prefabs.
 */
public enum ItemType
{
	HealthKit,
	ArmorKit,
	StimKit
}
