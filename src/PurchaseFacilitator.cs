/*
 * Defines the contract for in-app purchases. Subclasses implement initialization, product data
 * requests, purchases and restores, and report each outcome through the protected static helpers,
 * which raise the matching static events for subscribers. Callers reach the active implementation
 * through instance, which is whatever object a subclass last assigned to facilitator, as the stub
 * does in Initialize.
 */
using UnityEngine;
using System.Collections;

public abstract class PurchaseFacilitator 
{
	public delegate void ProductDataRequestHandler(ProductData productData);
	public delegate void PurchaseHandler(string productId, string message);
	
	public struct ProductData
	{
		public string productId;
		public string localizedDescription;
		public string localizedTitle;
		public string price;
		public string priceLocale;
	}
	
	public static event ProductDataRequestHandler OnProductDataArrived;
	public static event PurchaseHandler OnPurchaseSuccessful;
	public static event PurchaseHandler OnPurchaseFailed;
	public static event PurchaseHandler OnPurchaseRestored;
	
	/// <summary>
	/// Shared by all subclasses and null until an implementation assigns itself, so instance
	/// returns null before that.
	/// </summary>
	protected static PurchaseFacilitator facilitator;
	public static PurchaseFacilitator instance {
	   get { return facilitator; }
	}
	
	public abstract bool Initialize(System.Collections.Hashtable config);
	public abstract void RequestProductData(string productId);
	public abstract void RequestProductData(string[] skus);

	public abstract void Purchase(string productId, int quantity);
	public abstract void Restore(string productId);
		
	/// <summary>
	/// Each helper checks for subscribers first, because raising an event with none attached would
	/// throw a NullReferenceException.
	/// </summary>
	protected static void ProductDataArrival(ProductData productData)
	{
		if(OnProductDataArrived != null)
			OnProductDataArrived(productData);
	}
	
	protected static void PurchaseSuccessful(string productId, string message)
	{
		if(OnPurchaseSuccessful != null)
			OnPurchaseSuccessful(productId, message);
	}

	protected static void PurchaseFailed(string productId, string message)
	{
		if(OnPurchaseFailed != null)
			OnPurchaseFailed(productId, message);
	}
		
	protected static void PurchaseRestored(string productId, string message)
	{
		if(OnPurchaseRestored != null)
			OnPurchaseRestored(productId, message);
	}
}
