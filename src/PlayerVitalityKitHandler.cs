/*
 * Applies a vitality kit to the player when Player.UseKit spends one: a health kit heals healthKitAmount, an
 * armor kit adds armorKitAmount of armor (a kit is worth twice as much in armor as in health), a stim kit makes
 * the player invincible for stimDuration seconds. The health and armor actually gained are reported through
 * the static events, which MissionController counts against the vitality bonus.
 */
using UnityEngine;

[RequireComponent (typeof(Stats))]
public class PlayerVitalityKitHandler : MonoBehaviour {

	public delegate void VitalityKitHandler(float delta);

	public static event VitalityKitHandler OnHealthKitUsed;
	public static event VitalityKitHandler OnArmorKitUsed;

	public float healthKitAmount = 50f;
	public int armorKitAmount = 100;
	public float stimDuration = 10f;

	private Stats stats;

	private void Awake()
	{
		stats = GetComponent<Stats>();
	}

	public void OnVitalityKitUsed(VitalityKitType type)
	{
		switch (type) {
		case VitalityKitType.Health :
			float health = stats.health;
			stats.HealthMod(healthKitAmount, true);
			if (OnHealthKitUsed != null) {
				OnHealthKitUsed(stats.health - health);
			}
			break;
		case VitalityKitType.Armor :
			float armor = stats.armor;
			stats.ArmorMod(armorKitAmount, true);
			if (OnArmorKitUsed != null) {
				OnArmorKitUsed(stats.armor - armor);
			}
			break;
		case VitalityKitType.Stim :
			stats.PickupStim(stimDuration);
			break;
		}
	}
}
