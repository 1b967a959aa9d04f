/*
 * Builds a scrollable list of purchasable products and runs the purchase status flow. Start clones
 * a template row for each unowned non-consumable and then for each consumable, filling in the
 * labels, the icon and the button's product data. A button release calls BuyButtonPressed, which
 * starts a purchase and swaps the store for a status panel. Later, the purchase event handlers
 * update the status text and call HideStatusPanel, which restores the store after two seconds. In
 * the editor, only the facilitator's success event is wired; on devices, the goods manager's
 * success, cancel and failed events are used.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArmoryStoreManager : MonoBehaviour {

	public UIDraggablePanel draggablePanel;

	public GameObject referenceItem;
	public float itemHeight;
	public float itemSpacing;
	public float itemStartY;

	public AudioSource buyAudioSource;

	public UIButton backButton;

	public MonoBehaviour[] storeHideBehaviours;
	public MonoBehaviour[] storeShowBehaviours;

	public MonoBehaviour[] statusHideBehaviours;
	public MonoBehaviour[] statusShowBehaviours;

	public UILabel statusLabel;

	/// <summary>
	/// Set by Show; while false, purchase events update no status text and do not restore the
	/// panel.
	/// </summary>
	private bool isShown;

	private readonly List<ArmoryStoreItem> items = new List<ArmoryStoreItem>(32);

	private VirtualGoodsManager vgm;

	private void Awake() {
		vgm = VirtualGoodsManager.instance;

		// The editor and device builds use different event sources, so each branch subscribes only
		// its own handlers.
		if (Application.isEditor) {
			PurchaseFacilitator.OnPurchaseSuccessful += HandlePurchaseFacilitatorOnPurchaseSuccessful;
		} else {
			VirtualGoodsManager.OnPurchaseSuccessful += OnPurchaseSuccessful;
			VirtualGoodsManager.OnPurchaseCancelled += OnPurchaseCancelled;
			VirtualGoodsManager.OnPurchaseFailed += OnPurchaseFailed;
		}
	}

	/// <summary>
	/// The events are static, so handlers are removed here to stop them firing on a destroyed
	/// manager; the branch must match the one taken in Awake.
	/// </summary>
	private void OnDestroy() {
		if (Application.isEditor) {
			PurchaseFacilitator.OnPurchaseSuccessful -= HandlePurchaseFacilitatorOnPurchaseSuccessful;
		} else {
			VirtualGoodsManager.OnPurchaseSuccessful -= OnPurchaseSuccessful;
			VirtualGoodsManager.OnPurchaseCancelled -= OnPurchaseCancelled;
			VirtualGoodsManager.OnPurchaseFailed -= OnPurchaseFailed;
		}
	}

	private void Start() {
		// Without a goods manager no rows are built and the template row is left in place.
		if (!vgm) {
			return;
		}

		draggablePanel.ResetPosition();

		// Rows stack downward from itemStartY; with itemStartY 0, itemHeight 100 and itemSpacing
		// 10, rows land at 0, -110, -220 and so on.
		float currentY = itemStartY;

		// cache not owned non consumable products

		foreach (var nonConsumableProduct in vgm.nonConsumableProducts) {
			var nonConsumableVirtualGood = vgm.FindGoodByName(nonConsumableProduct.goodId);

			// A quantity above zero means the good is already owned, so it gets no row.
			if (nonConsumableVirtualGood.quantity > 0) {
				continue;
			}

			GameObject go = Instantiate(referenceItem, Vector3.zero, Quaternion.identity) as GameObject;
			go.name = nonConsumableProduct.productId;
			go.transform.parent = draggablePanel.transform;
			go.transform.localPosition = new Vector3(0f, currentY, 0f);
			go.transform.localScale = Vector3.one;

			currentY -= (itemHeight + itemSpacing);

			ArmoryStoreItem item = go.GetComponent<ArmoryStoreItem>();
			item.productId = nonConsumableProduct.productId;
			item.titleLabel.text = nonConsumableProduct.displayName;
			item.descriptionLabel.text = nonConsumableProduct.description;

			item.iconSprite.spriteName = string.Format("item-{0}", nonConsumableProduct.goodId);

			// scale the sprite gameobject

			var spr = item.iconSprite.sprite;
			// Scaling the icon to the sprite's outer rect width and height makes it show at the
			// sprite's own size.
			var r = spr.outer;

			item.iconSprite.transform.localScale = new Vector3(r.width, r.height, 1);

			var itemButton = item.button.GetComponent<ArmoryStoreButton>();

			itemButton.productId = nonConsumableProduct.productId;
			// Only non-consumable rows set this flag; productId and nonConsumable are
			// NonSerialized, so Instantiate does not copy them from the template and consumable
			// rows keep false.
			itemButton.nonConsumable = true;

			item.buttonLabel.text = string.Format("BUY\n{0}", nonConsumableProduct.realLifePrice);

			items.Add(item);
		}

		// cache consumables

		foreach (var consumableProduct in vgm.consumableProducts) {
			GameObject go = Instantiate(referenceItem, Vector3.zero, Quaternion.identity) as GameObject;
			go.name = consumableProduct.productId;
			go.transform.parent = draggablePanel.transform;
			go.transform.localPosition = new Vector3(0f, currentY, 0f);
			go.transform.localScale = Vector3.one;

			currentY -= (itemHeight + itemSpacing);
			
			ArmoryStoreItem item = go.GetComponent<ArmoryStoreItem>();
			item.productId = consumableProduct.productId;
			item.titleLabel.text = consumableProduct.displayName;
			item.descriptionLabel.text = consumableProduct.description;

			// Multi-item consumables share one icon; the rest use the per-good icon name.
			item.iconSprite.spriteName = consumableProduct.isMulti ? "survivalkit" : string.Format("item-{0}", consumableProduct.goodId);
			
			// scale the sprite gameobject

			var spr = item.iconSprite.sprite;
			var r = spr.outer;
			
			item.iconSprite.transform.localScale = new Vector3(r.width, r.height, 1);

			var itemButton = item.button.GetComponent<ArmoryStoreButton>();
			
			itemButton.productId = consumableProduct.productId;

			item.buttonLabel.text = string.Format("BUY\n{0}", consumableProduct.realLifePrice);

			items.Add(item);
		}

		// The template is removed once every row is cloned, so it never shows as a row itself.
		DestroyImmediate(referenceItem);

		// Called again after the rows are added, so the panel resets with its new content.
		draggablePanel.ResetPosition();
	}

	/// <summary>
	/// Turns the colliders of every built row on or off, so rows only take input while the store is
	/// shown.
	/// </summary>
	public void Show(bool show) {
		isShown = show;

		foreach (var item in items) {
			foreach (var c in item.colliders) {
				c.enabled = show;
			}
		}
	}
	
	public void BuyButtonPressed(string productId, bool nonConsumable) {
		if (Debug.isDebugBuild) {
			Debug.Log("buy button pressed: " + productId);
		}

		// When billing is available, the status panel stays up until a purchase event handler
		// calls HideStatusPanel; in either branch, the back button stays disabled until then.
		if (vgm.IsBillingAvailable) {
			if (nonConsumable) {
				vgm.PurchaseNonConsumableProduct(productId);
			} else {
				vgm.PurchaseConsumableProduct(productId);
			}
			
			backButton.isEnabled = false;
			
			statusLabel.text = "PURCHASE IN PROGRESS\n\n...PLEASE WAIT...";
			
			foreach (var mb in storeHideBehaviours) {
				mb.enabled = true;
			}
			
			foreach (var mb in statusShowBehaviours) {
				mb.enabled = true;
			}
		} else {
			backButton.isEnabled = false;

			statusLabel.text = "YOU ARE NOT AUTHORIZED TO MAKE IN-APP PURCHASES ON THIS DEVICE. PLEASE CHECK YOUR ACCOUNT SETTINGS.";
			
			foreach(var mb in storeHideBehaviours) {
				mb.enabled = true;
			}
			
			foreach(var mb in statusShowBehaviours) {
				mb.enabled = true;
			}

			// No purchase event will follow, so the panel is restored here after its delay.
			StartCoroutine(HideStatusPanel());
		}
	}

	private void HandlePurchaseFacilitatorOnPurchaseSuccessful(string productId, string message) {
		// Adapts the editor facilitator's event to the device handler, using an empty receipt and
		// a quantity of 1.
		OnPurchaseSuccessful(productId, string.Empty, 1);
	}

	private void OnPurchaseSuccessful(string productId, string receipt, int quantity) {
		// play audio sample
		buyAudioSource.Play();

		if (!isShown) {
			return;
		}

		if (vgm.IsNonConsumable(productId)) {
			// find the non consumable and disable it
			foreach (var item  in items) {
				if (item.productId == productId) {
					item.button.isEnabled = false;
					item.buttonLabel.text = "OWNED";
					break;
				}
			}
		}

		statusLabel.text = "PURCHASE SUCCESSFUL!";

		StartCoroutine(HideStatusPanel());
	}

	private void OnPurchaseFailed(string error, string productId, int quantity) {
		if (!isShown) {
			return;
		}

		statusLabel.text = "PURCHASE FAILED\n\n" + error;
		
		StartCoroutine(HideStatusPanel());
	}

	/// <summary>
	/// Restores the store after two seconds by enabling the status-hide and store-show behaviours
	/// and re-enabling the back button. Button colliders under the panel are turned back on only
	/// for buttons that are still enabled, so rows marked OWNED stay inactive.
	/// </summary>
	private IEnumerator HideStatusPanel() {
		yield return new WaitForSeconds(2f);

		foreach (var mb in statusHideBehaviours) {
			mb.enabled = true;
		}
		
		foreach (var mb in storeShowBehaviours) {
			mb.enabled = true;
		}
		
		foreach (var button in draggablePanel.GetComponentsInChildren<UIButton>()) {
			if (button.isEnabled) {
				button.collider.enabled = true;
			}
		}
		
		backButton.isEnabled = true;
	}

	private void OnPurchaseCancelled(string error, string productId, int quantity) {		
		if (!isShown) {
			return;
		}

		statusLabel.text = "PURCHASE CANCELLED";
		
		StartCoroutine(HideStatusPanel());
	}
}
