// Stand-in for Prime31's GoogleIAB (Google Play billing plugin): answers unpaid. init reports billing supported; queryInventory
// answers the asked SKUs with prices from settings and the purchases not yet consumed; purchaseProduct fails unless a test's own
// code set `payNextPurchase` (never from a setting), in which case it makes and owns a purchase until consumeProduct(s).
// Settings (environment): IAB_PRICE (default price, "$0.99"), IAB_PRICES ("sku=price,sku=price").
// A purchase's signature is Base64(SHA-256(UTF-8 originalJson)).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Prime31
{
	public static class GoogleIAB
	{
		public static bool payNextPurchase;
		public static string defaultPrice = Environment.GetEnvironmentVariable("IAB_PRICE") ?? "$0.99";
		public static Dictionary<string, string> prices = Prices(Environment.GetEnvironmentVariable("IAB_PRICES") ?? string.Empty);
		public static List<GooglePurchase> ownedPurchases = new List<GooglePurchase>();

		static int _orderCount;

		static Dictionary<string, string> Prices(string setting)
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			foreach (string entry in setting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = entry.Split('=');
				table[pair[0].Trim()] = pair[1].Trim();
			}
			return table;
		}

		public static void init(string publicKey)
		{
			// The public key is ignored and billing is always reported supported, whereas the
			// Prime31 plugin can report that billing is not supported on the device.
			P31Dispatcher.Later(GoogleIABManager.billingSupported);
		}

		public static void queryInventory(string[] skus)
		{
			List<GooglePurchase> purchases = ownedPurchases.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
			List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
				infos.Add(new GoogleSkuInfo { productId = sku, price = prices.ContainsKey(sku) ? prices[sku] : defaultPrice });
			P31Dispatcher.Later(delegate { GoogleIABManager.queryInventorySucceeded(purchases, infos); });
		}

		public static void purchaseProduct(string sku)
		{
			purchaseProduct(sku, string.Empty);
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (ownedPurchases.Exists(p => p.productId == sku))
			{
				P31Dispatcher.Later(delegate { GoogleIABManager.purchaseFailed("Unable to buy item (response: 7:Item Already Owned)", 7); });
				return;
			}
			if (!payNextPurchase)
			{
				P31Dispatcher.Later(delegate { GoogleIABManager.purchaseFailed("User canceled. (response: -1005:User cancelled)", -1005); });
				return;
			}
			payNextPurchase = false;
			_orderCount++;
			GooglePurchase purchase = new GooglePurchase();
			purchase.productId = sku;
			purchase.orderId = "GPA.0000-0000-0000-" + _orderCount.ToString("D5");
			purchase.purchaseToken = "token-" + _orderCount + "-" + sku;
			Dictionary<string, object> json = new Dictionary<string, object>();
			json["orderId"] = purchase.orderId;
			json["productId"] = sku;
			json["purchaseState"] = 0;
			json["developerPayload"] = developerPayload;
			json["purchaseToken"] = purchase.purchaseToken;
			purchase.originalJson = JsonSerializer.Serialize(json);
			// Google Play signs originalJson with RSA, and that signature checks out against the
			// app's public key; this one is only a hash, so it would pass no such check.
			purchase.signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(purchase.originalJson)));
			ownedPurchases.Add(purchase);
			P31Dispatcher.Later(delegate { GoogleIABManager.purchaseSucceeded(purchase); });
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase = ownedPurchases.Find(p => p.productId == sku);
			if (purchase == null)
			{
				P31Dispatcher.Later(delegate { GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku); });
				return;
			}
			ownedPurchases.Remove(purchase);
			P31Dispatcher.Later(delegate { GoogleIABManager.consumePurchaseSucceeded(purchase); });
		}

		public static void consumeProducts(string[] skus)
		{
			foreach (string sku in skus)
				consumeProduct(sku);
		}
	}
}
