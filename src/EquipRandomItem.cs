/*
 * On click, picks a random entry from the first InvDatabase's item list and equips it on the
 * assigned equipment with random quality and level.
 */
using UnityEngine;

/// <summary>
/// Very simple example script to show you how to equip a random item.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;
		int maxQualities = 12;
		int index = Random.Range(0, items.Count);
		InvBaseItem bi = items[index];
		// The list index is passed as the item id.
		InvGameItem gi = new InvGameItem(index, bi);
		gi.quality = (InvGameItem.Quality)Random.Range(0, maxQualities);
		gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(gi);
	}
}
