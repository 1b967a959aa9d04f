/*
 * Stands in for a real store: Initialize registers it as the active facilitator, purchases and
 * restores succeed at once with an empty message, and product data requests do nothing, so
 * OnProductDataArrived is never raised.
 */
using UnityEngine;
using System.Collections;

public class PurchaseFacilitatorStub : PurchaseFacilitator
{
	public override bool Initialize (Hashtable config)
	{
		facilitator = this;
		return true;
	}

	public override void RequestProductData (string productId)
	{}

	public override void RequestProductData (string[] skus)
	{
	}

	public override void Purchase (string productId, int quantity) 
	{
		PurchaseSuccessful(productId, string.Empty);
	}

	public override void Restore (string productId)
	{
		PurchaseRestored(productId, string.Empty);
	}
}
