// Stand-in for the OpenIAB billing plug-in's events. Plain delegate fields: the game adds and
// removes handlers, and a test can raise one itself, e.g.
// OpenIABEventManager.purchaseSucceededEvent(new OnePF.Purchase { Sku = "sku_ad_free" }).
using System;
using OnePF;

public static class OpenIABEventManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<Inventory> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<Purchase> purchaseSucceededEvent;
	public static Action<int, string> purchaseFailedEvent;
	public static Action<Purchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
	public static Action restoreSucceededEvent;
	public static Action<string> restoreFailedEvent;
	public static Action<string> transactionRestoredEvent;
}
