// Stand-in for AmazonIAP, AmazonIAPManager, AmazonItem and AmazonReceipt (prime31 Amazon in-app purchasing plug-in): the items are offered, every purchase fails unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonItem
{
	public string sku;
}

public class AmazonReceipt
{
	public string sku;
}

public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] items)
	{
		List<AmazonItem> available = new List<AmazonItem>();
		foreach (string sku in items)
			available.Add(new AmazonItem { sku = sku });
		NativeCallbacks.Later(() => AmazonIAPManager.ItemDataRequestFinished(new List<string>(), available));
	}

	public static void initiatePurchaseRequest(string sku)
	{
		Debug.Log("[Amazon IAP] purchase of " + sku + " failed: not paid");
		NativeCallbacks.Later(() => AmazonIAPManager.PurchaseFailed("Failed"));
	}

	// The stand-in's control surface, for tests only (nothing in the game or the console calls it):
	// the purchase of sku succeeds.
	public static void TestCompletePurchase(string sku)
	{
		Debug.Log("[Amazon IAP] purchase of " + sku + " paid (test)");
		AmazonIAPManager.PurchaseSuccessful(new AmazonReceipt { sku = sku });
	}
}

public class AmazonIAPManager : MonoBehaviour
{
	/// <summary>
	/// These events drop their handlers, so they never run here; prime31's manager raises them on
	/// the matching native reply.
	/// </summary>
	public static event Action itemDataRequestFailedEvent { add { } remove { } }
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent { add { } remove { } }
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent { add { } remove { } }
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent { add { } remove { } }

	// The SDK reports itself available (not in test mode) once its manager object runs.
	void Start()
	{
		onSdkAvailableEvent?.Invoke(false);
	}

	internal static void ItemDataRequestFinished(List<string> unavailable, List<AmazonItem> available)
	{
		itemDataRequestFinishedEvent?.Invoke(unavailable, available);
	}

	internal static void PurchaseFailed(string reason)
	{
		purchaseFailedEvent?.Invoke(reason);
	}

	internal static void PurchaseSuccessful(AmazonReceipt receipt)
	{
		purchaseSuccessfulEvent?.Invoke(receipt);
	}
}
