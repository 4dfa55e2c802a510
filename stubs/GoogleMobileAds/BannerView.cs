// Stand-in for the Google Mobile Ads (AdMob) plug-in: the banner prints what it would do.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdSize
	{
		SmartBanner,
	}

	public enum AdPosition
	{
		Bottom,
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		string adUnitId;
		AdSize size;
		AdPosition position;

		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
			this.adUnitId = adUnitId;
			this.size = size;
			this.position = position;
		}

		/// <summary>
		/// No ad is requested, whereas the plug-in fetches one for this unit id.
		/// </summary>
		public void LoadAd(AdRequest request)
		{
			Debug.Log("AdMob: LoadAd " + size + " banner at " + position + " (" + adUnitId + ")");
		}

		public void Show()
		{
			Debug.Log("AdMob: Show banner");
		}

		public void Hide()
		{
			Debug.Log("AdMob: Hide banner");
		}

		public void Destroy()
		{
			Debug.Log("AdMob: Destroy banner");
		}
	}
}
