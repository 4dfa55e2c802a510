/*
 * Keeps one ad controller alive across scene loads. Unless the player is ad-free, Start caches
 * Chartboost interstitial, rewarded and more-apps content and loads a single bottom smart banner
 * through Google Mobile Ads. Static methods then show or hide that shared banner and show
 * interstitials when GameManager allows.
 */
using UnityEngine;
using ChartboostSDK;
using GoogleMobileAds.Api;
namespace MelbeVik{
public class AdManager : MonoBehaviour {
 		static BannerView adMobBannerView ;
	
		 static float adWaitTimer = 0;
		void Awake(){
		// Backdates adStartTime by AdInterval; ShowInterstitial sets it to the current time after
		// each interstitial it shows.
		GameManager.Instance.adStartTime = Time.time-GameManager.AdInterval;
		DontDestroyOnLoad(this.gameObject);
		}
	
    void Start() {
	if(GameManager.Instance.gamePrefs.Player.AdFree)return;
		Chartboost.cacheInterstitial(CBLocation.Default);
		Chartboost.cacheRewardedVideo(CBLocation.Default);
        Chartboost.cacheMoreApps(CBLocation.Default);
        
        InitAdMob();
		
    }

   
   void InitAdMob()
	{
		if(GameManager.Instance.gamePrefs.Player.AdFree)return;
	// The banner is static, so only the first instance to reach here creates and loads it, and
	// later instances reuse it.
	if(adMobBannerView ==null)
	{
	   adMobBannerView = new BannerView("ca-app-pub-0000000000000000/0000000000",AdSize.SmartBanner, AdPosition.Bottom);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the banner with the request.
        adMobBannerView.LoadAd(request);
	}
	return;
	}
	
	void OnEnable(){
		SubscribeChartBoostEvents();
	}
	
	void OnDisable(){
		UnSubscribeChartBoostEvents();
	}
	
	void OnDestroy() {

	    if (adMobBannerView != null) {
	        adMobBannerView.Destroy();
	    }
	}
	


  	void OnApplicationPause(bool paused) {
  }
	
	void UnSubscribeChartBoostEvents(){
	}
	void SubscribeChartBoostEvents(){
		
	}
	
	
	public static void HideBanner() {
	    if (adMobBannerView != null) {
	        adMobBannerView.Hide();
	    }
	}
	
	
	public static void ShowBanner(){
		if(GameManager.Instance.gamePrefs.Player.AdFree)return;
		
		if (adMobBannerView != null) {
	        adMobBannerView.Show();
	    }
		
		return;
	}
	
	public static void ShowInterstitial() {
		if(GameManager.Instance.gamePrefs.Player.AdFree)return;
		if(GameManager.Instance.CanShowChartBoostAd(Time.time)){
		
		Chartboost.showInterstitial(CBLocation.Default);
		GameManager.Instance.adStartTime = Time.time;
		}
	}
	
	 
	void UnsubscribeIADEvents()
	{
	}
	
	
	
	/// <summary>
	/// Hides the banner; later showing is gated by the Player.AdFree checks in the other methods.
	/// </summary>
	public static void PermanentlyDisableAds()
	{
		HideBanner();
	}

	
}
}
