/*
 * Models one purchasable, earnable or consumable item, tracking its quantity, lock state, lifetime
 * total and last auto-acquire time, and saving them under a key built from its id. Awake registers
 * goods that have an id with VirtualGoodsManager, resets them and loads their saved state. Buy,
 * Give, Spend and Earn then change the quantity, optionally save at once, and raise the static
 * events. Persist stores the state together with a CRC of a hash of its fields, and Unpersist
 * recomputes that hash and resets the good when the stored value does not match. Subclasses decide
 * where named resources come from.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using VirtualGoodsFramework;

namespace VirtualGoodsFramework
{
	public abstract class VirtualGood : MonoBehaviour, Persistable, System.IComparable, IComparer
	{
	#region properties
		
		// used in Unity inspector to setup virtual good
		[HideInInspector] public string id = string.Empty;
		public string nonConsumableProductId = string.Empty;
		public string category = "default";
		public bool isCurrency = false;
		public bool isConverter = false;
		public string displayName = string.Empty;
		public string description = string.Empty;
		public string subcategory = string.Empty;
		public int sortOrder = 0;
		
		public bool appearsInStore = true;
		
		public bool persist = true;
		
		public bool initiallyUnlocked = true;
		
		public bool consumable = false;
		public bool consumeImmediately = false;
		public int initialQuantity = 1;
		/// <summary>
		/// Caps quantity when above zero; zero or less means no cap in Buy, Give, Earn and
		/// Unpersist.
		/// </summary>
		public int maxQuantity = 1;
		/// <summary>
		/// Limit on totalQuantityOwned, checked by CanAcquire only when maxQuantity is not
		/// positive.
		/// </summary>
		public int lifetimeQuantity = 0;
		
		/// <summary>
		/// Units per purchase when the matching Price has no positive quanity; bonusQuantity is
		/// added on top either way.
		/// </summary>
		public int purchaseQuantity = 1;
		public int bonusQuantity = 0;
		
		public List<VirtualGoodsFramework.Price> prices = null;
		
		[System.Serializable]
		public class Requirement 
		{
			public string goodId;
			public int goodQuantity;
		}
		public List<Requirement> requirements = null;
		
		[System.Serializable]
		public class FreeGood 
		{
			public string id;
			public int quantity;
		}
		public List<FreeGood> freeGoods = null;
		
		public bool showIfPurchased = true;
		
		public string data = string.Empty;
		
		public enum StartAutoAquisition { Manual, OnLoad }
		public StartAutoAquisition startAutoAquisition = StartAutoAquisition.Manual;
		
		public enum AcquisitionUnit { RealTime, GameTime }
		public AcquisitionUnit acquisitionUnit = AcquisitionUnit.RealTime;
		
		public float acquisitionInterval = 0;
		public int autoAcquisitionAmount = 1;
		/// <summary>
		/// Caps how many whole intervals a real-time catch-up can award in one step; zero or less
		/// means no cap.
		/// </summary>
		public int maxAwardsOnLoad = 0;

		[HideInInspector] public int quantity = 0;
		
		[HideInInspector] public bool unlocked = true;
		
		/// <summary>
		/// Running total of everything bought, given or earned; Spend never lowers it, and it is
		/// part of the persisted hash.
		/// </summary>
		[HideInInspector] public int totalQuantityOwned = 0;
		
		// keys/values used for locations where specific resources are stored
		public abstract bool ResourceExists(string name);
		public abstract object GetResourceByName(string name);
		
	#endregion
		
	#region constants
		/// <summary>
		/// Middle part of the storage key: the manager's prefix, then this, then id.
		/// </summary>
		public const string PKEY = "item-";
		private const int XML_VERSION = 1;
		/// <summary>
		/// DateTime file times count 100-nanosecond ticks, so dividing a difference of them by ten
		/// million gives seconds.
		/// </summary>
		private const float UTCCONV = 10000000.0f;
	#endregion
		
	#region callbacks
		public delegate void VirtualGoodHandler(VirtualGood virtualGood, int quantity);
		public static event VirtualGoodHandler OnVirtualGoodBought;
		public static event VirtualGoodHandler OnVirtualGoodSpent;
		public static event VirtualGoodHandler OnVirtualGoodEarned;
		public static event VirtualGoodHandler OnFreeVirtualGoodGiven;
	#endregion
		
	#region MonoBehaviour Methods
		protected virtual void Awake() 
		{
			// Goods without an id are neither registered nor loaded.
			if(id.Length > 0)
			{
				VirtualGoodsManager.instance.AddVirtualGood(this);
				Reset();
				// When persist is on, Load repeats the Reset before reading; otherwise the initial
				// values from Reset stay in place.
				Load();
			}
		}
		
		protected virtual void Start() 
		{
		}
	#endregion

	#region public methods
		public VirtualGoodsManager Manager {
			// Must be assigned before Buy, Give, Spend, Earn, CanAfford, DoesMeetRequirements or
			// the other members that read manager are called.
			set { manager = value; }
		}

		public double SecondsUntilAutoAquire 
		{
			get
			{
				if(acquisitionInterval > 0) 
				{
					// The timer is in seconds, so with a 60 second interval and 45 seconds elapsed
					// this reports 15; it goes negative when a seeded real-time timer already
					// exceeds the interval before the next step.
					return acquisitionInterval - autoAcquireTimer;
				}
				else
					return 0;
			}
		}
		
		public bool IsANonConsumableProduct 
		{
			get { return (nonConsumableProductId != null && nonConsumableProductId.Length > 0); }
		}
		
		public NonConsumableProduct NonConsumableProduct 
		{
			get 
			{
				if(IsANonConsumableProduct)
				{
					return manager.FindNonConsumableProductById(nonConsumableProductId);
				}
				else
				{
					return null;
				}
			}
		}
		
		/// <summary>
		/// Returns the first price whose currency matches, or null; prices must not be null, or the
		/// loop throws.
		/// </summary>
		public VirtualGoodsFramework.Price FindPriceByCurrency(string currency)
		{
			VirtualGoodsFramework.Price price = null;
			foreach(VirtualGoodsFramework.Price p in prices)
			{
				if(p.currency == currency)
				{
					price = p;
					break;
				}
			}
		
			return price;
		}
		
		protected void GiveFreeGoods()
		{
			// Each free good is looked up by id through the manager and passed to Give, so
			// maxQuantity still caps it; ids that cannot be found are logged and skipped.
			if(freeGoods != null)
			{
				VirtualGood vGood = null;
				
				foreach(FreeGood fGood in freeGoods)
				{
					vGood = manager.FindGoodByName(fGood.id);
					if(vGood != null)
					{
						vGood.Give(fGood.quantity);
						if(OnFreeVirtualGoodGiven != null)
							OnFreeVirtualGoodGiven(vGood, fGood.quantity);
					}
					else
						Debug.LogWarning("cannot locate good to give it for free: " + fGood.id);
				}
			}
		}
		
		public bool CanAcquire 
		{
			get 
			{
				// maxQuantity takes precedence: when it is set, lifetimeQuantity is not consulted.
				if(maxQuantity > 0) {
					return quantity < maxQuantity;
				}			
				else if(lifetimeQuantity > 0) {
					return totalQuantityOwned < lifetimeQuantity;
				}
				else {
					return true;
				}

			}
		}

		//returns true if user can afford item
		public bool CanAfford(string currency) 
		{
			VirtualCurrency virtualCurrency = manager.FindCurrencyByName(currency);	
			Price price = FindPriceByCurrency(currency);
			if(virtualCurrency != null && price != null)
			{
				// Needs both the currency and a price in it; a good with no price in that currency
				// counts as unaffordable.
				return virtualCurrency.Amount >= price.cost;
			}
			else
			{
				return false;
			}
		}
		
		
		/// <summary>
		/// Adds the purchased units without checking affordability or deducting currency, and
		/// returns the cost so the caller can charge it. With bonusQuantity 1 and a price whose
		/// quanity is 5, qty is 6, and totalQuantityOwned rises by 6 even when maxQuantity clips
		/// quantity.
		/// </summary>
		public int Buy(string currency) 
		{
			VirtualGoodsFramework.Price priceForCurrency = FindPriceByCurrency(currency);
			
			int cost = 0;
			int qty = 0;
			if(priceForCurrency != null)
			{
				qty = bonusQuantity;
				if(priceForCurrency.quanity > 0)
					qty += priceForCurrency.quanity;
				else
					qty += purchaseQuantity;
				
				totalQuantityOwned += qty;
				
				// Goods consumed immediately count toward totalQuantityOwned but never build up
				// quantity.
				if(!consumeImmediately)
				{
					quantity += qty;
					if(maxQuantity > 0) {
						quantity = Mathf.Min(quantity, maxQuantity);
					}
				}
				
				cost = priceForCurrency.cost;
				
				/* analytics */
				if(manager.AnalyticsFacilitator != null)
				{
					Hashtable parameters = new Hashtable();
					parameters.Add(VirtualGoodsManager.AEVT_KEY_PRODUCT, id);
					parameters.Add(VirtualGoodsManager.AEVT_KEY_CURRENCY, currency);
					parameters.Add(VirtualGoodsManager.AEVT_KEY_QUANTITY, qty.ToString());
					parameters.Add(VirtualGoodsManager.AEVT_KEY_PRICE, cost.ToString());
					manager.AnalyticsFacilitator.LogEvent(VirtualGoodsManager.AEVT_PRODUCT_PURCHASE, parameters);
				}
				
				GiveFreeGoods();
				
				if(manager.autoSaveKeysOnChange)
					Save();
			}
			
			// Raised even when no price matched, in which case qty is 0 and the method returns a
			// cost of 0.
			if(OnVirtualGoodBought != null)
				OnVirtualGoodBought(this, qty);
			
			return cost;
		}

		public void Give(int amount) 
		{
			// Non-positive amounts are ignored entirely: no change, no save and no event.
			if(amount > 0) 
			{
				totalQuantityOwned += amount;
				if(!consumeImmediately)
				{
					quantity += amount;
					if(maxQuantity > 0) {
						quantity = Mathf.Min(quantity, maxQuantity);
					}
				}
				
				if(manager.autoSaveKeysOnChange)
					Save();
				
				if(OnVirtualGoodBought != null)
					OnVirtualGoodBought(this, amount);
			}
			
		}

		/// <summary>
		/// Skips the maxQuantity cap and the positive-amount check, and leaves totalQuantityOwned
		/// unchanged.
		/// </summary>
		public void GiveNoLimit(int amount) 
		{
			GiveNoLimit(amount, true);
		}

		public void GiveNoLimit(int amount, bool notify) 
		{
			if(!consumeImmediately)
			{
				quantity += amount;
			}

			if(manager.autoSaveKeysOnChange)
				Save();
			
			if(notify && OnVirtualGoodBought != null)
				OnVirtualGoodBought(this, amount);
		}

		public int Spend(int amount) 
		{
			int qtySpent = 0;
			// Only consumable goods with enough on hand are spent; otherwise nothing changes and 0
			// is returned.
			if(consumable && quantity >= amount) 
			{
				quantity -= amount;
				qtySpent = amount;
				
				/* analytics */
				if(manager.AnalyticsFacilitator != null)
				{
					Hashtable parameters = new Hashtable();
					parameters.Add(VirtualGoodsManager.AEVT_KEY_PRODUCT, id);
					parameters.Add(VirtualGoodsManager.AEVT_KEY_QUANTITY, qtySpent.ToString());
					manager.AnalyticsFacilitator.LogEvent(VirtualGoodsManager.AEVT_PRODUCT_CONSUME, parameters);
				}
				
				if(manager.autoSaveKeysOnChange)
					Save();
			}

			// Raised on every call, with 0 when nothing was spent.
			if(OnVirtualGoodSpent != null)
				OnVirtualGoodSpent(this, qtySpent);
			
			return qtySpent;
		}

		public void Earn(int amount) 
		{
			// Non-consumable goods ignore earnings altogether, including auto-acquisition awards.
			if(consumable) 
			{
				totalQuantityOwned += amount;
				if(!consumeImmediately)
				{
					if(maxQuantity > 0) {
						quantity = Mathf.Min(maxQuantity, (quantity + amount));
					} else {
						quantity += amount;
					}
				}
				
				if(manager.autoSaveKeysOnChange)
					Save();
				
				if(OnVirtualGoodEarned != null)
					OnVirtualGoodEarned(this, amount);
			}
		}
		
		public void StartAutoAcquire() 
		{
			if(acquisitionInterval > 0) 
			{
				switch(acquisitionUnit) 
				{
					case AcquisitionUnit.GameTime:
					{
						autoAcquireTimer = 0.0;
						break;
					}
					case AcquisitionUnit.RealTime:
					{
						// For real time, the timer resumes from the seconds since the last award,
						// so time spent outside the game counts toward the next one.
						if(whenLastAutoAcquired != 0)
							autoAcquireTimer = (DateTime.Now.ToFileTimeUtc() - whenLastAutoAcquired) / UTCCONV;
						else
							autoAcquireTimer = 0.0;
						break;
					}
				}
				
				autoAcquiring = true;
			}
		}

		public void StopAutoAcquire() 
		{
			autoAcquiring = false;
		}
		
		public bool IsAutoAcquiring 
		{
			get { return autoAcquiring; }
		}

		public void StepAutoAcquisition() 
		{
			if(autoAcquiring) 
			{
				// track how much time has passed since last call to this function
				autoAcquireTimer += Time.deltaTime;
		
				if(autoAcquireTimer >= acquisitionInterval) 
				{
					int amount = autoAcquisitionAmount;
					
					/* record when auto acquisition event last occured in case of RealTime style */
					switch(acquisitionUnit) 
					{
						case AcquisitionUnit.GameTime: 
						{
							whenLastAutoAcquired = 0d;
							break;
						}
						case AcquisitionUnit.RealTime: 
						{
							whenLastAutoAcquired = DateTime.Now.ToFileTimeUtc();
							
							/* scale auto acquisition by maximum allowed per game session heartbeat */
							if(maxAwardsOnLoad > 0) 
							{
								// Awards once per whole interval elapsed: with a 60 second
								// interval, 150 seconds on the timer and autoAcquisitionAmount 2,
								// the multiplier is 2 and amount becomes 4; with maxAwardsOnLoad
								// 1, amount stays 2.
								amount *= Mathf.Min(maxAwardsOnLoad, (int)(autoAcquireTimer / acquisitionInterval));
							} 
							else 
							{
								amount *= (int)(autoAcquireTimer / acquisitionInterval);
							}
							break;
						}
					}

					// The timer restarts at zero, so any fraction of an interval left over is
					// dropped.
					Earn(amount);
					autoAcquireTimer = 0.0f;
				}
			}
		}
		
		public bool DoesMeetRequirements 
		{
			get 
			{
				// Goods named in requirements but not found are logged and do not fail the check.
				if(requirements != null)
				{
					foreach(Requirement req in requirements) 
					{
						VirtualGood vGood = manager.FindGoodByName(req.goodId);
						if(vGood != null)
						{
							if(vGood.quantity < req.goodQuantity)
								return false;
						}
						else
						{
							Debug.LogError("unable to locate good to determine if requirements met: " + req.goodId);
						}
					}
				}
				
				// if it gets this far, user has met all requirements
				return true;
			}
		}

		/// <summary>
		/// Returns 0 both when prices is null and when no price matches, so a 0 cannot be told
		/// apart from a free price.
		/// </summary>
		public int GetPrice(string currency) 
		{
			if(prices != null)
			{
				foreach(VirtualGoodsFramework.Price p in prices)
				{
					if(p.currency == currency)
					{
						return p.cost;
					}	
				}
			}
			
			return 0;
		}
		
		public int GetQuantity(string currency) 
		{
			foreach(VirtualGoodsFramework.Price p in prices)
			{
				if(p.currency == currency)
				{
					// The same unit count Buy would grant for this currency, including
					// bonusQuantity.
					int qty = bonusQuantity;
					if(p.quanity > 0)
						qty += p.quanity;
					else
						qty += purchaseQuantity;
					
					return qty;
				}		  
			}
			
			return 0;
		}

		public virtual GameObject GetGameObjectResourceByName(string name) 
		{
			// Each typed getter returns null rather than throwing when the resource is missing or
			// of another type.
			object resource = GetResourceByName(name);
			if (resource != null && resource is GameObject) 
			{
				return (GameObject) resource;
			}
			
			return null;
		}
		
		public virtual Texture2D GetTexture2DResourceByName(string name) 
		{
			object resource = GetResourceByName(name);
			if (resource != null && resource is Texture2D) 
			{
				return (Texture2D) resource;
			}
			
			return null;
		}
		
		public virtual Material GetMaterialResourceByName(string name) 
		{
			object resource = GetResourceByName(name);
			if (resource != null && resource is Material) 
			{
				return (Material) resource;
			}
			
			return null;
		}
		
		public virtual string GetDataResourceByName(string name)
		{
			object resource = GetResourceByName(name);
			if(resource != null && resource is string)
				return (string) resource;
		
			return null;
		}
		
		// Loads virtual good state from persistent storage and sets game object properties
		// accordingly.
		public bool Load() 
		{
			if(!persist) 
			{
				return true;
			}
			
			Reset();
			
			// The key combines the manager's prefix, PKEY and id, so two goods with the same id
			// share saved state.
			string key = VirtualGoodsManager.PKEY + PKEY + id;
			
			/* first attempt to read in an existing virtual good state */
			if(!Unpersister.Read(this,key)) 
			{
				Persister.Write(this,key);
				if(!Unpersister.Read(this,key)) 
				{
					Debug.LogError("critical error with creating and loading initial currency data!");
					return false;
				}
				else 
				{
					// Auto-acquisition starts on load only when the state passed its CRC check.
					if(!crcErrorOnLoad && startAutoAquisition == StartAutoAquisition.OnLoad) 
					{
						StartAutoAcquire();
					}
				}
			} 
			else 
			{
				if(!crcErrorOnLoad && startAutoAquisition == StartAutoAquisition.OnLoad) 
				{
					StartAutoAcquire();
				}
			}
			
			return crcErrorOnLoad;
		}
		
		public bool HadCRCErrorOnLoad 
		{
			get { return crcErrorOnLoad; }
		}

		// Saves the virtual good state to persistent storage.
		public void Save() 
		{
			if(!persist) 
			{
				return;
			}

			if(!Persister.Write(this, VirtualGoodsManager.PKEY + PKEY + id)) 
			{
				Debug.LogError("critical error with saving currency data!");
			}
		}
		
		// Resets virtual good back to initial state
		public void Reset() 
		{
			unlocked = initiallyUnlocked;
			quantity = initialQuantity;
			whenLastAutoAcquired = 0.0d;
		}
		
		public string GetId() 
		{
			// Used as the object name when persisting; it comes from the hash code, not from id.
			return GetHashCode().ToString();
		}
		
		// Stores the virtual good state data into persistent storage.
		public void Persist(Persister persister)
		{
			persister.WriteStartObject(GetId(), typeof(VirtualGood));
			
			persister.WriteIntValue("version", XML_VERSION);
			
			/* add 17 to make sure if hash is zero during some calculation, it never returns zero and thus invalid crc check (easier to compare) */
			double hashCode = ((unlocked) ? 16 : 256) + ((int)(quantity + totalQuantityOwned ^ 67) << 3) + whenLastAutoAcquired + 17; 
			// Because + binds tighter than ^, the integer part is (quantity + totalQuantityOwned)
			// XOR 67, shifted left by 3. With unlocked set, quantity 2, total 3 and no timestamp,
			// that is 16 + (70 << 3) + 0 + 17 = 593. The CRC of this value is written ahead of the
			// fields so Unpersist can check them.
			persister.WriteValue("hash", CRC32.Secure(hashCode));

			persister.WriteBoolValue("unlocked", unlocked);
			persister.WriteIntValue("quantity", quantity);
			persister.WriteIntValue("totalQuantityOwned", totalQuantityOwned);
			persister.WriteDoubleValue("whenLastAutoAcquired", whenLastAutoAcquired);
			
			persister.WriteEndObject();
		}
		
		// Restores the virtual good state data from persistent storage.
		public void Unpersist(Unpersister unpersister) 
		{
			// Fields are read back in the order Persist wrote them.
			unpersister.ReadStartObject(typeof(VirtualGood));
			
			/* this is how we plan on identifying any key overhauls (eg. security key changes, or unique
				 identifier value changes or data structure changes that would impact subsequent loads) */
			int version = unpersister.ReadIntValue("version");

			// A different version skips every field, leaving the values Load set through Reset.
			if(version == XML_VERSION)
			{
				try 
				{
					/* read in hash */
					string hashValue = unpersister.ReadValue("hash");
					
					unlocked = unpersister.ReadBoolValue("unlocked");
					quantity = unpersister.ReadIntValue("quantity");
					totalQuantityOwned = unpersister.ReadIntValue("totalQuantityOwned");
					whenLastAutoAcquired = unpersister.ReadDoubleValue("whenLastAutoAcquired");
				
					/* add 17 to make sure if hash is zero during some calculation, it never returns zero and thus invalid crc check (easier to compare) */
					double hashCode = ((unlocked) ? 16 : 256) + ((int)(quantity + totalQuantityOwned ^ 67) << 3) + whenLastAutoAcquired + 17;
			
					/* check hash against read in values to ensure data is valid */
					if(CRC32.Secure(hashCode) != hashValue)
						throw new Exception();
			
					// Clamping comes after the hash check, so a consistent record whose quantity
					// exceeds maxQuantity is accepted and capped rather than rejected.
					if(maxQuantity > 0 && quantity > maxQuantity)
						quantity = maxQuantity;
				} 
				catch (Exception e) 
				{
					/* restore any vital elements that may have changed due to improper or mismatch read values */
					Reset();
					
					// Any exception while reading, including the thrown hash mismatch, resets the
					// good and sets this flag, which Load checks before starting auto-acquisition.
					crcErrorOnLoad = true;
					
					if(Application.isEditor)
						Debug.LogError(e.Message);
				}
			}
		}
		
		/// <summary>
		/// Orders goods by ascending sortOrder only; goods with equal sortOrder compare as equal.
		/// </summary>
		public int Compare(object x, object y)
		{
			VirtualGood vgX = (VirtualGood)x;
			VirtualGood vgY = (VirtualGood)y;
			
			if(vgX.sortOrder == vgY.sortOrder)
			{
				return 0;
			}
			else if(vgX.sortOrder < vgY.sortOrder)
			{
				return -1;
			}
			else 
			{
				return 1;
			}
		}
		
		/// <summary>
		/// Same ordering as Compare, with this good as the left operand.
		/// </summary>
		public int CompareTo(object obj)
		{
			VirtualGood vgX = this;
			VirtualGood vgY = (VirtualGood)obj;
			
			if(vgX.sortOrder == vgY.sortOrder)
			{
				return 0;
			}
			else if(vgX.sortOrder < vgY.sortOrder)
			{
				return -1;
			}
			else 
			{
				return 1;
			}
		}
		#endregion
		

	#region private fields
		private bool crcErrorOnLoad = false;

		private bool autoAcquiring = false;
		/// <summary>
		/// Seconds accumulated toward the next auto-acquisition award.
		/// </summary>
		private double autoAcquireTimer = 0.0f;
		/// <summary>
		/// UTC file time, in ticks, of the last real-time award, or 0 when none is recorded.
		/// </summary>
		private double whenLastAutoAcquired = 0.0f;
		
		VirtualGoodsManager manager = null;
	#endregion
	}
}
