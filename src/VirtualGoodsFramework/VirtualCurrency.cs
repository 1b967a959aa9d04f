/*
 * Tracks the balance of one soft currency and everything that changes it. Award and Spend use the
 * absolute value of their argument, keep the total within 0..absoluteMax, log analytics, save when
 * the manager asks and raise the shared static events; both read the manager field, so Manager
 * must be set first. Automatic earning needs StartAutoAcquire, which Load calls for OnLoad
 * currencies, followed by StepAutoAcquisition every frame. Load reads the record saved under
 * VirtualGoodsManager.PKEY plus name and writes one first if none exists. A checksum is stored
 * with the fields, so an altered record is reset to start values.
 */
using System;
using System.Collections;
using UnityEngine;


namespace VirtualGoodsFramework
{
	/// <summary>
	/// A VirtualCurrency is used to define/model/abstract/create a form of soft currency;
	/// soft because we'll normally expect to use real life currency to purchase them
	/// when we need them, since we wont be able to earn them at will.
	/// 
	/// You should create one instance of this class for each type of VirtualCurrency
	/// you need. e.g. "Bronze Coins", "Silver Coins", "Gold Bars" etc.
	/// 
	/// You may want to create subclasses or just wrapper classes to give you
	/// access to your virtual currencies in a strongly typed way.
	/// </summary>
	[Serializable]
	public class VirtualCurrency : Persistable
	{
		//number of utc filetime ticks (100 nanoseconds each) in one second.
		private const float UTCCONV = 10000000f;
		
		/// <summary>
		/// Unpersist restores fields only when the stored version equals this; any other version
		/// leaves the start values from Initialize in place and raises no checksum error.
		/// </summary>
		private const int xmlVersion = 1;
	
		/// <summary>
		/// Delegate for when Virtual Currency is changed by some means.
		/// </summary>
		public delegate void VirtualCurrencyHandler(VirtualCurrency currency);
		/// <summary>
		/// Occurs when a VirtualCurrency's total is changed somewhere.
		/// Your event handler can use this to update a display that
		/// is showing the player how much VirtualCurrency they have,
		/// e.g. maybe you have an event that gets triggered when
		/// gold is added to the player in Award() and another when
		/// gold is spent/removed in Spend() - both of those events could
		/// trigger the event which can call the handler to update your
		/// gold display
		/// </summary>
		public static event VirtualCurrencyHandler OnVirtualCurrencyChange;
		/// <summary>
		/// Delegate for receiving a notification when Virtual Currency is
		/// awarded to the user.
		/// </summary>
		public delegate void VirtualCurrencyDeltaHandler(VirtualCurrency currency, int amount);
		/// <summary>
		/// Occurs when currency is awarded to the user.
		/// </summary>
		public static event VirtualCurrencyDeltaHandler OnVirtualCurrencyEarned;
		
		/// <summary>
		/// Occurs when currency is spent by the user and thus removed.
		/// </summary>
		public static event VirtualCurrencyDeltaHandler OnVirtualCurrencySpent;
		
		/// <summary>
		/// GameTime restarts the timer at zero on every StartAutoAcquire, while RealTime seeds it
		/// with the seconds since the last saved award, so time spent with the app closed still
		/// counts.
		/// </summary>
		public enum AcquisitionUnit
		{
			RealTime, 	/*time that has elapsed regardless of whether user was using the app*/
			GameTime	/*time that has only elapsed while the app is running in the foreground*/
		}
		
		/// <summary>
		/// With OnLoad, Load starts auto acquisition itself unless the checksum failed; with Manual
		/// the caller must call StartAutoAcquire.
		/// </summary>
		public enum StartAutoAquisition
		{
			Manual, OnLoad
		}
		
		/// <summary>
		/// The unique name for this VirtualCurrency. Must be unique since we use this for
		/// serialization keys.
		/// </summary>
		public string name;
		/// <summary>
		/// How to display this virtual currency to players, i.e. an end-user friendly name
		/// e.g. this might be "Gold" for some virtual currency whose programming name is
		/// "GoldIngots"
		/// </summary>
		public string displayName;
		/// <summary>
		/// How many of this virtual currency does the user start off with?
		/// </summary>
		public int startAmount;
		/// <summary>
		/// Does this currency have an upper limit on the amount that can be held?
		/// For no limit, just pass or use 0
		/// </summary>
		public int absoluteMax;
		/// <summary>
		/// If true, virtual currency of this type will be cleared on the next load
		/// but it will accumulate as normal while the game is running, i.e. this
		/// property clears the currency at startup, not at every scene load
		/// </summary>
		public bool clearOnLoad;
		/// <summary>
		/// Whether the virtual currency starts its own automatic acquisition on load.
		/// 
		/// Useful when we want the game to earn virtual currency for the player automatically
		/// over time. We don't even need to call Award() over time, the VirtualCurrency object
		/// can earn it for us. Set the acquisitionInterval to the desired delay.
		/// </summary>
		public StartAutoAquisition startAutoAquisition;
		public AcquisitionUnit acquisitionUnit;
		/// <summary>
		/// Seconds between automatic awards; zero or less makes StartAutoAcquire do nothing, so the
		/// currency never auto-acquires.
		/// </summary>
		public float acquisitionInterval;
		/// <summary>
		/// Amount per interval; for RealTime it is multiplied by the number of whole intervals that
		/// have passed.
		/// </summary>
		public int autoAcquisitionAmount;
		/// <summary>
		/// What is the maximum number of awards you want to allow on game load,
		/// whenever we are calculating RealTime awards. For example, lets say you
		/// have a RealTime auto acquisition that awards 1 gold every 6 hours, and
		/// you have multiple VirtualCurrency's with this turned on. If the player closes
		/// the app and doesn't come back for say a day you might not want to award them
		/// 4 gold. You can set this to 1 to get 1 gold, 2 for 2 etc. or 0 or less for no cap.
		/// </summary>
		public int maxAwardsOnLoad;
		
		private bool autoAcquiring;
		/// <summary>
		/// Seconds counted toward the next award; for RealTime it can start above
		/// acquisitionInterval after a long absence.
		/// </summary>
		private double autoAcquireTimer;
		
		/// <summary>
		/// If greater than 0, Give() counts the amounts it hands out for free,
		/// so that RemainingThatIsFree reports how much of this limit is left.
		/// </summary>
		public int maxPermittedForFree = -1; /*if > 0, how much can we pay out for free*/
		
		/// <summary>
		/// Enable the sending of analytics events in response to this currencys
		/// awarding so that you can track the rate of gain of currency of this
		/// type.
		/// </summary>
		public bool enableAwardAnalytics = true;
		/// <summary>
		/// Enable the sending of analytics events in response to the spending of
		/// this currency
		/// </summary>
		public bool enableSpendAnalytics = true;
		
		/// <summary>
		/// The amount of this currency currently held; restored from the
		/// persisted value at load.
		/// </summary>
		int amount;
		/// <summary>
		/// Running total handed out by Give while maxPermittedForFree is above 0; it is saved and
		/// covered by the checksum.
		/// </summary>
		int amountGivenForFree;
		
		/// <summary>
		/// when was the last time this was synced to the (cloud) DB
		/// </summary>
		double lastSyncedOn;	//time(utc) to-> native filetime i.e. long
		/// <summary>
		/// Both counters add the requested amount before any clamping, so they can differ from the
		/// real change in the balance.
		/// </summary>
		int amountGainedSinceLastSync;
		int amountLostSinceLastSync;
		
		/// <summary>
		/// For RealTime, this holds the UTC file-time ticks of the last automatic award; 0 means
		/// there was no earlier award, so the timer starts from zero. GameTime awards set it back
		/// to 0.
		/// </summary>
		double whenLastAutoAcquired;
		
		VirtualGoodsManager manager;
		
		/// <summary>
		/// Set only by a failed read or checksum in Unpersist and never cleared here; Load returns
		/// it and it blocks OnLoad auto acquisition.
		/// </summary>
		bool crcErrorOnLoad;

		/// <summary>
		/// Initialize this instance - called from Load().
		/// </summary>
		public void Initialize()
		{
			// Start values are set before any read, so they remain when no saved record exists or
			// its version does not match.
			amount = startAmount;
			whenLastAutoAcquired = 0;
		}

		public VirtualGoodsManager Manager{
			set{ manager = value; }
		}

		public void Reset()
		{
			amount = startAmount;
			amountGivenForFree = 0;
			lastSyncedOn = 0;
			amountGainedSinceLastSync = 0;
			amountLostSinceLastSync = 0;
			whenLastAutoAcquired = 0;
		}
		
		public double SecondsUntilAutoAquire{
			get{
				if(acquisitionInterval > 0){
					// Example: interval 60 and timer 45 give 15 seconds. A RealTime timer seeded
					// after a long absence can make this negative until the next
					// StepAutoAcquisition awards and resets it.
					return acquisitionInterval - autoAcquireTimer;
				}else{
					return 0;
				}
			}
		}
		/// <summary>
		/// Provides access to the amount, and the option to set the amount
		/// as an alternative to calling Award or Spend to adjust it, either
		/// of which is possibly better as they will run any event notifications
		/// associated with those respective behaviours
		/// </summary>
		public int Amount
		{
			get{ return amount; }
			set{ if(value < amount){ Spend(amount - value); }else{ Award(value - amount); } }
		}
		public int RemainingThatIsFree{
			// Example: limit 100 and 30 given leave 70; with the default -1 and nothing given it
			// reports -1.
			get{ return maxPermittedForFree - amountGivenForFree; }
		}

		/// <summary>
		/// Give the specified amount of currency. If the VirtualCurrency has its
		/// maxPermittedForFree field set to > 0, the amount is counted as handed out
		/// for free; in every case Award() is then called with the value provided.
		/// </summary>
		/// <param name='amount'>
		/// Amount.
		/// </param>
		public void Give(int amount)
		{
			// The amount is counted, not capped: with limit 100 and 90 already given, Give(20)
			// still awards 20 and RemainingThatIsFree becomes -10.
			if(maxPermittedForFree > 0){
				amountGivenForFree += amount;
			}
			Award (amount);
		}
		
		/// <summary>
		/// Awards the specified amount of VirtualCurrency of the type specified.
		/// A negative amount is treated as its positive value.
		/// </summary>
		/// <param name='amount'>
		/// Amount.
		/// </param>
		public void Award(int amount)
		{
			amount = Mathf.Abs(amount);
			amountGainedSinceLastSync += amount;
			this.amount += amount;
			
			// Example: with absoluteMax 100 and a balance of 95, Award(10) leaves 100, while
			// analytics and the Earned event still report 10.
			if(absoluteMax > 0){
				this.amount = Mathf.Min (absoluteMax, this.amount);
			}
			if(enableAwardAnalytics && manager.AnalyticsFacilitator != null){
				Hashtable keyVal = new Hashtable();
				keyVal.Add(VirtualGoodsManager.AEVT_KEY_CURRENCY, name);
				keyVal.Add(VirtualGoodsManager.AEVT_KEY_QUANTITY, amount.ToString());
				manager.AnalyticsFacilitator.LogEvent(VirtualGoodsManager.AEVT_CURRENCY_AWARDED, keyVal);
			}
			// Saving comes before the events, so handlers run after the new balance is written;
			// OnVirtualCurrencyChange fires before OnVirtualCurrencyEarned.
			if(manager.autoSaveKeysOnChange){
				Save ();
			}
			
			if(OnVirtualCurrencyChange != null){
				OnVirtualCurrencyChange(this);
			}
			if(OnVirtualCurrencyEarned != null){
				OnVirtualCurrencyEarned(this, amount);	
			}
		}
		
		/// <summary>
		/// Removes the specified amount from this VirtualCurrency instance.
		/// A negative amount is treated as its positive value and the
		/// total never drops below 0.
		/// </summary>
		/// <param name='amount'>
		/// How much do you want to remove?
		/// </param>
		public void Spend(int amount)
		{
			amount = Mathf.Abs(amount);
			
			amountLostSinceLastSync += amount;
			// Spend does not check the balance: with 3 held, Spend(5) leaves 0 yet records and
			// reports 5, so callers compare with Amount first.
			this.amount -= amount;
			
			if(this.amount < 0){
				this.amount = 0;
			}
			if(enableSpendAnalytics && manager.AnalyticsFacilitator != null){
				Hashtable keyVal = new Hashtable();
				keyVal.Add(VirtualGoodsManager.AEVT_KEY_CURRENCY, name);
				keyVal.Add(VirtualGoodsManager.AEVT_KEY_QUANTITY, amount.ToString());
				manager.AnalyticsFacilitator.LogEvent(VirtualGoodsManager.AEVT_CURRENCY_SPENT, keyVal);
			}
			if(manager.autoSaveKeysOnChange){
				Save ();
			}
			if(OnVirtualCurrencyChange != null){
				OnVirtualCurrencyChange(this);
			}
			if(OnVirtualCurrencySpent != null){
				OnVirtualCurrencySpent(this, amount);
			}
		}
		
		public void StartAutoAcquire(){
			if(acquisitionInterval > 0){
				switch(acquisitionUnit){
				case AcquisitionUnit.GameTime:
					autoAcquireTimer = 0;
					break;
				case AcquisitionUnit.RealTime:
					if(whenLastAutoAcquired != 0){
						// File-time ticks are 100 nanoseconds, so dividing by UTCCONV gives
						// seconds: a difference of 36,000,000,000 ticks is 3600 seconds.
						autoAcquireTimer = (System.DateTime.Now.ToFileTimeUtc() - whenLastAutoAcquired) / UTCCONV;
					}else{
						autoAcquireTimer = 0;
					}
					break;
				};
				autoAcquiring = true;
			}
		}
		
		/// <summary>
		/// The timer is kept, but StartAutoAcquire seeds it again before the next run.
		/// </summary>
		public void StopAutoAcquire(){
			autoAcquiring = false;
		}
		
		public bool IsAutoAcquiring{
			get{ return autoAcquiring; }
		}
		
		
		/// <summary>
		/// Advances by Time.deltaTime, so it must be called once per frame, and it awards at most
		/// once per call. For RealTime with amount 1, interval 21600 and a timer of 86400, four
		/// whole intervals give 4, or 1 when maxAwardsOnLoad is 1. That cap applies to every
		/// RealTime award, not only the first after loading.
		/// </summary>
		public void StepAutoAcquisition(){
			if(autoAcquiring){
				autoAcquireTimer += Time.deltaTime;
				if(autoAcquireTimer >= acquisitionInterval){
					int awardAmount = autoAcquisitionAmount;
					switch(acquisitionUnit){
					case AcquisitionUnit.GameTime:
						// Clearing it means a GameTime currency saves no award time, so nothing is
						// carried over to the next session.
						whenLastAutoAcquired = 0;
						break;
					case AcquisitionUnit.RealTime:
						whenLastAutoAcquired = System.DateTime.Now.ToFileTimeUtc();
						if(maxAwardsOnLoad > 0){
							awardAmount *= Mathf.Min(maxAwardsOnLoad, (int)(autoAcquireTimer / acquisitionInterval));
						}else{
							awardAmount *= (int)(autoAcquireTimer / acquisitionInterval);
						}
						break;
					}
					Award(awardAmount);
					// Zeroing drops any part of an interval beyond the whole ones awarded.
					autoAcquireTimer = 0;
				}
			}
		}
		
		/// <summary>
		/// Load this instance from persisted storage using Unity PlayerPrefs
		/// </summary>
		public bool Load()
		{
			Initialize();
			
			// The name forms the save key, which is why it must be unique across currencies.
			string saveKey = VirtualGoodsManager.PKEY + name;
			
			// When no record can be read, the start values are written and read back once to
			// confirm the store works.
			if(!Unpersister.Read(this, saveKey))
			{
				Persister.Write(this, saveKey);
				if(Application.isEditor){
					Debug.Log("wrote initial " + saveKey + " data to persistence.");
				}
				if(!Unpersister.Read(this, saveKey))
				{
					Debug.LogError("critical error with creating and loading initial currency data!");
					return false;
				}
				if(!crcErrorOnLoad && startAutoAquisition == StartAutoAquisition.OnLoad){
					StartAutoAcquire();
				}
			}
			else
			{
				if(Application.isEditor){
					Debug.Log("read " + saveKey + " data from persistence.");
				}
				if(!crcErrorOnLoad && startAutoAquisition == StartAutoAquisition.OnLoad){
					StartAutoAcquire();
				}
			}
			// The zeroed balance is not saved here; it reaches storage with the next Save or
			// auto-saved change.
			if(clearOnLoad)
			{
				amount = 0;
			}
			// True means the saved record failed its checksum, so a true result signals an error
			// rather than success.
			return crcErrorOnLoad;
		}
		
		public bool HadCRCErrorOnLoad{
			get{ return crcErrorOnLoad; }
		}

		/// <summary>
		/// Saves the VirtualCurrency to persistence. Generally
		/// you should not have to call this but you can, say for example
		/// if you are manually writing out to the save system.
		/// </summary>
		public void Save()
		{
			if(!Persister.Write(this, VirtualGoodsManager.PKEY + name))
			{
				Debug.LogError ("critical error with saving currency data!");
			}
		}

		public string GetId ()
		{
			return GetHashCode().ToString();
		}
		
		public void Persist (Persister persister)
		{
			persister.WriteStartObject(GetId(), typeof(VirtualCurrency));
			persister.WriteIntValue("version", xmlVersion);
			
			// The saved fields are folded into one number and then into a CRC32.Secure string.
			// Unpersist recomputes the same expression, so both must change together or every
			// saved record fails the check and is reset. Example: amount 10 with every other field
			// 0 gives ((10 ^ 73) << 3) + 47 = 536 + 47 = 583.
			double hash = (((amount + amountGivenForFree) ^ 73) << 3) + 
							lastSyncedOn + amountGainedSinceLastSync + 
							amountLostSinceLastSync +
							whenLastAutoAcquired + 47;
			persister.WriteValue ("hash", CRC32.Secure (hash));
			
			persister.WriteIntValue ("amount", amount);
			persister.WriteIntValue ("amountGivenForFree", amountGivenForFree);
			persister.WriteDoubleValue ("lastSyncedOn", lastSyncedOn);
			persister.WriteIntValue ("amountGainedSinceLastSync", amountGainedSinceLastSync);
			persister.WriteIntValue ("amountLostSinceLastSync", amountLostSinceLastSync);
			persister.WriteDoubleValue ("whenLastAutoAcquired", whenLastAutoAcquired);
			
			persister.WriteEndObject();
		}
		
		public void Unpersist (Unpersister unpersister)
		{
			unpersister.ReadStartObject (typeof(VirtualCurrency));
			
			int version = unpersister.ReadIntValue ("version");
			if (version == xmlVersion) {
				try{
					string storedHashStr = unpersister.ReadValue("hash");
					amount = unpersister.ReadIntValue("amount");
					amountGivenForFree = unpersister.ReadIntValue("amountGivenForFree");
					lastSyncedOn = unpersister.ReadDoubleValue("lastSyncedOn");
					amountGainedSinceLastSync = unpersister.ReadIntValue ("amountGainedSinceLastSync");
					amountLostSinceLastSync = unpersister.ReadIntValue ("amountLostSinceLastSync");
					whenLastAutoAcquired = unpersister.ReadDoubleValue("whenLastAutoAcquired");
					double recalculatedHash = (((amount + amountGivenForFree) ^ 73) << 3) + 
							lastSyncedOn + amountGainedSinceLastSync + 
							amountLostSinceLastSync +
							whenLastAutoAcquired + 47;
					// A mismatch is thrown so it shares the catch with any failed read; the catch
					// restores start values and sets crcErrorOnLoad.
					if(CRC32.Secure (recalculatedHash) != storedHashStr){
						throw new Exception();
					}
					// A stored balance above the current absoluteMax is cut down to it.
					if(absoluteMax > 0 && amount > absoluteMax){
						amount = absoluteMax;
					}
				}catch(Exception ex){ 
					Reset();
	 				crcErrorOnLoad = true; 
					Debug.LogError(ex.Message); 
				}
			}
		}

	}
}
