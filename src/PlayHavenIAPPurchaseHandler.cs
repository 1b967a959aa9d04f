/*
 * Bridges PlayHaven purchase prompts to the virtual goods store, then reports the store's outcome
 * back to PlayHaven. When PlayHaven presents a purchase, the handler remembers it and starts a
 * store purchase for the first product kind whose lookup matches the id. The store's success,
 * failure and cancel events each call ResolvePurchase, which sends a resolution and a tracking
 * request and then clears the remembered purchase. Debug builds skip the resolution entirely.
 * Subscriptions made in Awake are removed in OnDestroy.
 */
using UnityEngine;
using VirtualGoodsFramework;
using PlayHaven;

public class PlayHavenIAPPurchaseHandler : MonoBehaviour {
	
	private PlayHavenManager	playHaven;
	private VirtualGoodsManager	vgm;
	
	/// <summary>
	/// Set when PlayHaven presents a purchase and cleared after every resolution. A store outcome
	/// that arrives with nothing in progress builds its own Purchase from the event arguments
	/// instead.
	/// </summary>
	private Purchase purchaseInProgress;
	
	private void Awake() 
	{
		vgm = VirtualGoodsManager.instance;
		playHaven = PlayHavenManager.instance;
		
		playHaven.OnPurchasePresented += HandlePlayHavenOnPurchasePresented;

		VirtualGoodsManager.OnPurchaseSuccessful += HandleVirtualGoodsManagerOnPurchaseSuccessful;
		VirtualGoodsManager.OnPurchaseFailed += HandleVirtualGoodsManagerOnPurchaseFailed;
		VirtualGoodsManager.OnPurchaseCancelled += HandleVirtualGoodsManagerOnPurchaseCancelled;
	}

	private void OnDestroy()
	{
		playHaven.OnPurchasePresented -= HandlePlayHavenOnPurchasePresented;

		VirtualGoodsManager.OnPurchaseSuccessful -= HandleVirtualGoodsManagerOnPurchaseSuccessful;
		VirtualGoodsManager.OnPurchaseFailed -= HandleVirtualGoodsManagerOnPurchaseFailed;
		VirtualGoodsManager.OnPurchaseCancelled -= HandleVirtualGoodsManagerOnPurchaseCancelled;
	}
		
	private void ResolvePurchase(string productId, string receipt, int quantity, PurchaseResolution resolution) 
	{
		PlayHavenManager.instance.ProductPurchaseResolutionRequest(resolution);

		// The presented purchase takes priority over the event arguments. The fallback runs only
		// when the product id is non-empty; otherwise the resolution is sent with no tracking
		// request.
		if (purchaseInProgress != null) {
			PlayHavenManager.instance.ProductPurchaseTrackingRequest(purchaseInProgress, resolution);
		} else if (productId != null && productId.Length > 0) {
			Purchase purchase = new Purchase();
			purchase.productIdentifier = productId;
			purchase.quantity = quantity;
			purchase.receipt = receipt;
			
			PlayHavenManager.instance.ProductPurchaseTrackingRequest(purchase, resolution);
		}
			
		purchaseInProgress = null;
	}
	
	private void HandlePlayHavenOnPurchasePresented(int requestId, Purchase purchase) 
	{
		purchaseInProgress = purchase;
		
        // Lookups run in a fixed order: consumable, then non-consumable, then currency, and the
        // first match wins. If nothing matches, no store purchase starts and purchaseInProgress
        // stays set until the next resolution.
        ConsumableProduct consumableProduct = vgm.FindConsumableProductById(purchase.productIdentifier);
		if (consumableProduct != null ) {
			vgm.PurchaseConsumableProduct(purchase.productIdentifier);
			return;
		}
				
        NonConsumableProduct nonConsumableProduct = vgm.FindNonConsumableProductById(purchase.productIdentifier);
		if (nonConsumableProduct != null) {
			vgm.PurchaseNonConsumableProduct(purchase.productIdentifier);
			return;			
		}
		
        VirtualCurrencyProduct currencyProduct = vgm.FindCurrencyProductById(purchase.productIdentifier);
		if( currencyProduct != null ) {
			vgm.PurchaseCurrency(purchase.productIdentifier);
			return;			
		}
	}
	
	private void HandleVirtualGoodsManagerOnPurchaseSuccessful(string productId, string receipt, int quantity) 
	{
		if (!Debug.isDebugBuild) {
			ResolvePurchase(productId, receipt, quantity, PurchaseResolution.Complete);		
		}
		
		// The sound plays on every success, in debug builds as well.
		if( audio != null ) {
			audio.Play();
		}
		
	}
	
	private void HandleVirtualGoodsManagerOnPurchaseFailed(string error, string productId, int quantity) 
	{
		if (!Debug.isDebugBuild) {
			ResolvePurchase(productId, string.Empty, quantity, PurchaseResolution.Error);
		}
	}
	
	private void HandleVirtualGoodsManagerOnPurchaseCancelled (string error, string productId, int quantity)
	{
		if (!Debug.isDebugBuild) {
			ResolvePurchase(productId, string.Empty, quantity, PurchaseResolution.Cancelled);
		}
	}
}
