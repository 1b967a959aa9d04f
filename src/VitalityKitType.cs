/*
 * The kits the player carries and uses: health, armor and stim.
 */
public enum VitalityKitType
{
	Health,
	Armor,
	Stim
}
