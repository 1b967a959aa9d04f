/*
 * On start, equips a generated item for each valid id in itemIDs on this object's InvEquipment,
 * adding that component if absent, and then removes this script.
 */
using UnityEngine;

/// <summary>
/// This is a very simple example script that will equip some items.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Random.Range with ints excludes the upper bound, so quality is drawn from 0 to 11.
			int maxQualities = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem baseItem = InvDatabase.FindByID(id);

				if (baseItem != null)
				{
					InvGameItem gi = new InvGameItem(id, baseItem);
					gi.quality = (InvGameItem.Quality)Random.Range(0, maxQualities);
					gi.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
					eq.Equip(gi);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		Destroy(this);
	}
}
