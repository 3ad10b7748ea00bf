// Stand-in for the Google Play billing plugin (GoogleIAB, GoogleIABManager and its events, GooglePurchase,
// GoogleSkuInfo): billing is supported and the inventory lists the asked SKUs with no purchases; nothing is
// paid here, so a purchase fails and consuming an SKU not owned fails. Only the tests may switch it to paid.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("tests")]

public class GooglePurchase
{
	public string productId;

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId;
	}
}

public class GoogleSkuInfo
{
	public string productId;

	public override string ToString()
	{
		return "<GoogleSkuInfo> productId: " + productId;
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	// The plugin answers through the events above.
	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
	internal static void PurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
	internal static void PurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
	internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
	internal static void ConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}

public static class GoogleIAB
{
	/// <summary>False: no payment can be made, so purchases fail. Only the tests set it.</summary>
	internal static bool paid;

	private static readonly List<string> owned = new List<string>();

	public static void enableLogging(bool shouldEnable)
	{
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.BillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			infos.Add(new GoogleSkuInfo { productId = sku });
			if (owned.Contains(sku))
				purchases.Add(new GooglePurchase { productId = sku });
		}
		GoogleIABManager.QueryInventorySucceeded(purchases, infos);
	}

	public static void purchaseProduct(string sku)
	{
		if (!paid)
		{
			GoogleIABManager.PurchaseFailed("Unable to buy item: no payment was made (response: 6:Error)", 6);
		}
		else if (owned.Contains(sku))
		{
			GoogleIABManager.PurchaseFailed("Unable to buy item (response: 7:Item Already Owned)", 7);
		}
		else
		{
			owned.Add(sku);
			GoogleIABManager.PurchaseSucceeded(new GooglePurchase { productId = sku });
		}
	}

	public static void consumeProduct(string sku)
	{
		if (owned.Remove(sku))
			GoogleIABManager.ConsumePurchaseSucceeded(new GooglePurchase { productId = sku });
		else
			GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku);
	}
}
