// Stand-in for the PlayHaven SDK (ads and offers: the content units, rewards and in-unit purchases the scripts ask for): a
// plain stand-in. The manager keeps its keys and records what it was asked; a content request shows nothing. A purchase is
// presented and a reward given only when the host side does so (PresentPurchase, GiveReward).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using PlayHaven;

namespace PlayHaven
{
	// a reward a content unit gives: so many of the good with this name
	public class Reward
	{
		public string name;
		public int quantity;
	}

	// a purchase a content unit offers
	public class Purchase
	{
		public string productIdentifier;
		public int quantity;
		public string receipt;
	}

	// how a presented purchase ended
	public enum PurchaseResolution
	{
		Complete,
		Cancelled,
		Error
	}
}

public class PlayHavenManager : MonoBehaviour
{
	public delegate void PurchasePresentedHandler(int requestId, Purchase purchase);

	// raised when a content unit presents a purchase
	public event PurchasePresentedHandler OnPurchasePresented;

	// the keys of the iOS and the Android build; SetKeys changes those of the platform running
	public string token = "";
	public string secret = "";
	public string tokenAndroid = "";
	public string secretAndroid = "";

	static PlayHavenManager s_instance;

	List<string> placements = new List<string>();
	List<PlayHavenContentRequester> requesters = new List<PlayHavenContentRequester>();
	List<PurchaseResolution> resolutions = new List<PurchaseResolution>();
	List<KeyValuePair<Purchase, PurchaseResolution>> trackedPurchases = new List<KeyValuePair<Purchase, PurchaseResolution>>();

	public static PlayHavenManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(PlayHavenManager)) as PlayHavenManager;
			}
			return s_instance;
		}
	}

	// the placements asked for, in order; a request's id is its place in this list counted from 1
	public ReadOnlyCollection<string> placementsRequested { get { return placements.AsReadOnly(); } }
	public ReadOnlyCollection<PurchaseResolution> resolutionsReported { get { return resolutions.AsReadOnly(); } }
	public ReadOnlyCollection<KeyValuePair<Purchase, PurchaseResolution>> purchasesTracked { get { return trackedPurchases.AsReadOnly(); } }

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	public void SetKeys(string token, string secret)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			tokenAndroid = token;
			secretAndroid = secret;
		}
		else
		{
			this.token = token;
			this.secret = secret;
		}
	}

	public void OpenNotification()
	{
	}

	public int ContentRequest(string placement)
	{
		return ContentRequest(placement, null);
	}

	internal int ContentRequest(string placement, PlayHavenContentRequester requester)
	{
		placements.Add(placement);
		requesters.Add(requester);
		return placements.Count;
	}

	public void ProductPurchaseResolutionRequest(PurchaseResolution resolution)
	{
		resolutions.Add(resolution);
	}

	public void ProductPurchaseTrackingRequest(Purchase purchase, PurchaseResolution resolution)
	{
		trackedPurchases.Add(new KeyValuePair<Purchase, PurchaseResolution>(purchase, resolution));
	}

	// the host side: the content unit shown for the request presents a purchase
	public void PresentPurchase(int requestId, Purchase purchase)
	{
		if (OnPurchasePresented != null)
		{
			OnPurchasePresented(requestId, purchase);
		}
	}

	// the host side: the content unit shown for the request gives a reward, which reaches the requester's object
	public void GiveReward(int requestId, Reward reward)
	{
		PlayHavenContentRequester requester = requesters[requestId - 1];
		if (requester != null)
		{
			requester.SendMessage("OnPlayHavenRewardGiven", reward, SendMessageOptions.DontRequireReceiver);
		}
	}
}

// asks the manager for the content unit of its placement
public class PlayHavenContentRequester : MonoBehaviour
{
	public string placement = "";

	public void Request()
	{
		PlayHavenManager manager = PlayHavenManager.instance;
		if (manager != null)
		{
			manager.ContentRequest(placement, this);
		}
	}
}
