// Stand-in for the OpenIAB billing plug-in: answers unpaid; never reports a purchase.
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public static class OpenIAB
	{
		public static void mapSku(string sku, string storeName, string storeSku)
		{
		}

		/// <summary>
		/// Billing is always supported.
		/// </summary>
		public static void init(Options options)
		{
			Debug.Log("OpenIAB: init");
			OpenIABEventManager.billingSupportedEvent?.Invoke();
		}

		/// <summary>
		/// The inventory holds no purchases and no prices.
		/// </summary>
		public static void queryInventory(string[] skus)
		{
			Debug.Log("OpenIAB: queryInventory " + string.Join(", ", skus));
			OpenIABEventManager.queryInventorySucceededEvent?.Invoke(new Inventory());
		}

		/// <summary>
		/// Nothing is paid here, so every purchase fails.
		/// </summary>
		public static void purchaseProduct(string sku, string developerPayload)
		{
			Debug.Log("OpenIAB: purchaseProduct " + sku + " failed (unpaid)");
			OpenIABEventManager.purchaseFailedEvent?.Invoke(-1, "unpaid");
		}

		public static void restoreTransactions()
		{
			Debug.Log("OpenIAB: restoreTransactions failed (nothing to restore)");
			OpenIABEventManager.restoreFailedEvent?.Invoke("nothing to restore");
		}

		public static void consumeProduct(Purchase purchase)
		{
			Debug.Log("OpenIAB: consumeProduct " + purchase.Sku);
			OpenIABEventManager.consumePurchaseSucceededEvent?.Invoke(purchase);
		}

		public static void unbindService()
		{
		}
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public static class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING,
	}

	public class Options
	{
		public bool checkInventory = true;
		public OptionsVerifyMode verifyMode;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}
}
