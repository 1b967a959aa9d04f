// Stands in for NGUI 2.x's inventory example (InvBaseItem, InvGameItem, InvDatabase, InvEquipment, UIItemSlot):
// a small working replacement with the members the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

// an item kind as a database lists it
[Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Head, Chest }

	public int id;
	public Slot slot;
	public int minItemLevel;
	public int maxItemLevel;
}

// one item made from a kind, with its own quality and level
public class InvGameItem
{
	public enum Quality { Broken, Damaged, Worn, Plain, Sturdy, Fine, Polished, Superior, Enchanted, Rare, Epic, Legendary }

	public int id;
	public InvBaseItem baseItem;
	public Quality quality;
	public int itemLevel;

	public InvGameItem(int id, InvBaseItem bi)
	{
		this.id = id;
		baseItem = bi;
	}
}

public class InvDatabase : MonoBehaviour
{
	// the databases in the scene
	public static List<InvDatabase> list = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
		{
			foreach (InvBaseItem item in db.items)
			{
				if (item != null && item.id == id) return item;
			}
		}
		return null;
	}
}

// the items worn, one a slot
public class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems = new InvGameItem[Enum.GetValues(typeof(InvBaseItem.Slot)).Length];

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		return mItems[(int)slot];
	}

	// puts the item in the slot and hands back the one it held; an item of another slot is handed back untouched
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && item.baseItem.slot != slot) return item;
		InvGameItem prev = mItems[(int)slot];
		mItems[(int)slot] = item;
		return prev;
	}

	// puts the item in its own slot
	public InvGameItem Equip(InvGameItem item)
	{
		return Replace(item.baseItem.slot, item);
	}
}

// a slot that shows one item and swaps it for another: a click puts the item in hand into the slot and takes up what
// the slot gives back (its old item, or the one in hand when the slot refuses it)
public abstract class UIItemSlot : MonoBehaviour
{
	static InvGameItem mHeld;

	protected abstract InvGameItem observedItem { get; }

	protected abstract InvGameItem Replace(InvGameItem item);

	void OnClick()
	{
		mHeld = Replace(mHeld);
	}
}
