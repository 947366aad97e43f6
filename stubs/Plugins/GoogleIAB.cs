// Stand-in for GoogleIAB, GoogleIABManager, GooglePurchase and GoogleSkuInfo (prime31 Android in-app billing plug-in): billing is supported, nothing is owned, every purchase fails unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string productId;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
}

public static class GoogleIAB
{
	static readonly List<string> owned = new List<string>();

	static GoogleIAB()
	{
		Engine.OnReset += () => owned.Clear();
	}

	public static void init(string publicKey)
	{
		// The key is ignored and billing is always reported as supported on the next frame,
		// whereas the plug-in connects to Google Play and may report it unsupported.
		NativeCallbacks.Later(GoogleIABManager.BillingSupported);
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
	}

	public static void unbindService()
	{
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		foreach (string sku in owned)
			if (Array.IndexOf(skus, sku) >= 0)
				purchases.Add(Purchase(sku));
		// SKU details always come back empty, whereas the plug-in returns the store's details for
		// the queried SKUs.
		NativeCallbacks.Later(() => GoogleIABManager.QueryInventorySucceeded(purchases, new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("[Google Play billing] purchase of " + sku + " failed: not paid");
		NativeCallbacks.Later(() => GoogleIABManager.PurchaseFailed("Purchase not paid (billing stand-in): " + sku));
	}

	public static void consumeProduct(string sku)
	{
		if (owned.Remove(sku))
			NativeCallbacks.Later(() => GoogleIABManager.ConsumePurchaseSucceeded(Purchase(sku)));
		else
			NativeCallbacks.Later(() => GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku));
	}

	// The stand-in's control surface, for tests only (nothing in the game or the console calls it):
	// the purchase of sku succeeds and the product stays owned until consumed.
	public static void TestCompletePurchase(string sku)
	{
		owned.Add(sku);
		Debug.Log("[Google Play billing] purchase of " + sku + " paid (test)");
		GoogleIABManager.PurchaseSucceeded(Purchase(sku));
	}

	static GooglePurchase Purchase(string sku)
	{
		return new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Handlers added here and to queryInventoryFailedEvent are discarded and never called, unlike
	/// the plug-in, which raises these events on failure.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent { add { } remove { } }
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent { add { } remove { } }
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported()
	{
		billingSupportedEvent?.Invoke();
	}

	internal static void PurchaseSucceeded(GooglePurchase p)
	{
		purchaseSucceededEvent?.Invoke(p);
	}

	internal static void PurchaseFailed(string error)
	{
		purchaseFailedEvent?.Invoke(error);
	}

	internal static void QueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s)
	{
		queryInventorySucceededEvent?.Invoke(p, s);
	}

	internal static void ConsumePurchaseSucceeded(GooglePurchase p)
	{
		consumePurchaseSucceededEvent?.Invoke(p);
	}

	internal static void ConsumePurchaseFailed(string error)
	{
		consumePurchaseFailedEvent?.Invoke(error);
	}
}
