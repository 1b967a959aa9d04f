// Stand-in for prime31's Android in-app billing plug-in (IABAndroid, IABAndroidManager): a plain stand-in for the billing
// service. Billing is supported; it answers unpaid: every purchase ends in purchaseFailedEvent (purchaseCancelledEvent when
// the player is set to cancel), and a restore finds nothing. Only the tests may set it to paid (the internal switch below).
// As on a device, the answers come through the manager object a frame after the call.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

public class IABAndroid
{
	// set by test code only: purchases are paid and succeed
	internal static bool paid;
	// set by test code only: the player cancels an unpaid purchase rather than it failing
	internal static bool cancelled;

	public static void init(string publicKey)
	{
		IABAndroidManager.Answer(IABAndroidManager.BillingSupported);
	}

	public static void purchaseProduct(string productId)
	{
		if (paid)
		{
			IABAndroidManager.Answer(delegate { IABAndroidManager.PurchaseSucceeded(productId); });
		}
		else if (cancelled)
		{
			IABAndroidManager.Answer(delegate { IABAndroidManager.PurchaseCancelled("The purchase was cancelled"); });
		}
		else
		{
			IABAndroidManager.Answer(delegate { IABAndroidManager.PurchaseFailed("The purchase was not paid"); });
		}
	}

	// nothing was ever bought, so nothing is restored
	public static void restoreTransactions()
	{
		IABAndroidManager.Answer(IABAndroidManager.TransactionsRestored);
	}
}

// receives the billing service's answers and raises them as events
public class IABAndroidManager : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string, string> purchaseFailedEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	static IABAndroidManager s_manager;
	static List<Action> s_answers = new List<Action>();

	// an answer the manager raises in its next Update
	internal static void Answer(Action answer)
	{
		if (s_manager == null)
		{
			s_answers.Clear();
			GameObject go = new GameObject("IABAndroidManager");
			DontDestroyOnLoad(go);
			s_manager = go.AddComponent<IABAndroidManager>();
		}
		s_answers.Add(answer);
	}

	void Update()
	{
		List<Action> answers = new List<Action>(s_answers);
		s_answers.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}

	internal static void BillingSupported()
	{
		if (billingSupportedEvent != null) billingSupportedEvent(true);
	}

	// the product and the developer payload (none is sent)
	internal static void PurchaseSucceeded(string productId)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(productId, string.Empty);
	}

	// the error and the developer payload
	internal static void PurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error, string.Empty);
	}

	internal static void PurchaseCancelled(string error)
	{
		if (purchaseCancelledEvent != null) purchaseCancelledEvent(error, string.Empty);
	}

	internal static void TransactionsRestored()
	{
		if (transactionsRestoredEvent != null) transactionsRestoredEvent();
	}
}
