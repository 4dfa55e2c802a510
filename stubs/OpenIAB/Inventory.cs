// Stand-in for the OpenIAB billing plug-in's results: an empty inventory, and a purchase that a
// test can make itself (and leave in an inventory it raises, as a paid purchase not yet consumed).
using System.Collections.Generic;

namespace OnePF
{
	public class Inventory
	{
		public readonly List<Purchase> purchases = new List<Purchase>();

		public SkuDetails GetSkuDetails(string sku)
		{
			return null;
		}

		public Purchase GetPurchase(string sku)
		{
			return purchases.Find(p => p.Sku == sku);
		}
	}

	public class SkuDetails
	{
		public string Price;
	}

	public class Purchase
	{
		public string Sku;
		public string PackageName;
	}
}
