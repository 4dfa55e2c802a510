// Stand-in for the OpenIAB billing plug-in's results: the store answers an empty inventory; a test
// may fill one (purchases) or make a purchase itself.
using System.Collections.Generic;

namespace OnePF
{
	public class Inventory
	{
		public List<Purchase> purchases = new List<Purchase>();

		/// <summary>
		/// There are no prices here.
		/// </summary>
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
