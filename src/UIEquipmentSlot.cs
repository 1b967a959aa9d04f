/*
 * Ties a UIItemSlot to one slot of an InvEquipment: it shows the item equipped there and swaps
 * items through equipment.Replace; without equipment it shows nothing and hands the item back.
 */
using UnityEngine;

/// <summary>
/// Slot that specifies a specific type of equipment: weapon, head, chest, etc.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot = InvBaseItem.Slot.None;

	protected override InvGameItem observedItem	{ get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	protected override InvGameItem Replace (InvGameItem item) { return (equipment != null) ? equipment.Replace(slot, item) : item; }
}
