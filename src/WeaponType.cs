/*
 * What kind of harm a hit does; Stats weighs the damage by it and sends it over the network as an int.
 */
public enum WeaponType
{
	Natural,
	Ballistic,
	Energy,
	Explosive,
	Chemical
}
