// Stand-in for the Chartboost ads plug-in: each call prints what it would do.
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBLocation
	{
		Default,
	}

	public static class Chartboost
	{
		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: cacheInterstitial " + location);
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			Debug.Log("Chartboost: cacheRewardedVideo " + location);
		}

		public static void cacheMoreApps(CBLocation location)
		{
			Debug.Log("Chartboost: cacheMoreApps " + location);
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: showInterstitial " + location);
		}
	}
}
