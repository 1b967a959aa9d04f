/*
 * On release, asks the store manager to buy this button's product, passing whether it is
 * non-consumable.
 */
using UnityEngine;
using System;

public class ArmoryStoreButton : MonoBehaviour {
	public ArmoryStoreManager manager;

	[NonSerialized]
	public string productId;
	[NonSerialized]
	public bool nonConsumable;

	private void OnPress(bool isPressed) {
		if (!isPressed) {
			manager.BuyButtonPressed(productId, nonConsumable);
		}
	}
}
