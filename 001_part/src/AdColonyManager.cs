/*
 * Plays an ad video through AdColony and falls back to a Chartboost interstitial when AdColony has
 * none ready. Both networks' start and finish events go through videoStarted and videoFinished,
 * which report to GameManager. Initialize must run before PlayAdVideo so the callbacks are wired
 * and AdColony is configured.
 */
using UnityEngine;

public class AdColonyManager {

    private const string AD_ADCOLONY_PROVIDER_NAME = "AdColony";
    private const string AD_CHARTBOOST_PROVIDER_NAME = "ChartBoost";
    private const string ZONEID_MULTIPLAYER = "YOUR_ADCOLONY_ZONE_ID";

    public void Initialize() {
        // AdColony's static callbacks point at this instance, so the most recently initialized
        // manager receives them.
        AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.OnVideoStarted = OnVideoStarted;
        AdColony.Configure("version:2.2.10,store:google", "YOUR_ADCOLONY_APP_ID", new string[] {ZONEID_MULTIPLAYER});

        // Chartboost
        ChartboostSDK.Chartboost.didCloseInterstitial += didCloseInterstitial;

        // Cache next video
        vp_Timer.In(2, delegate() {
            // The first Chartboost cache waits 2 seconds, so a fallback may be ready by the first
            // request.
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        });
    }

    public bool PlayAdVideo() {

        // AdColony
        if (AdColony.IsVideoAvailable(ZONEID_MULTIPLAYER)) {
            GameManager.debugLog("Play AdColony Video");
            AdColony.ShowVideoAd(ZONEID_MULTIPLAYER);

            // Cache next video
            vp_Timer.In(40f, delegate() {
                // Each AdColony play also schedules a Chartboost recache 40 seconds later, keeping
                // the fallback warm.
                ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
            });

            return true;
        }

        // Chartboost
        GameManager.debugLog("Video Not Available on AdColony, falling back on ChartBoost");
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default)) {
            GameManager.debugLog("ChartBoost video cached, show it!");
            // No Chartboost start callback is wired, so the start is reported here before showing.
            videoStarted(AD_CHARTBOOST_PROVIDER_NAME);
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
            return true;
        }
        else {
            GameManager.debugLog("ChartBoost video NOT available, try to cache it for next request");
            // This call still returns false; the cached interstitial can only serve a later
            // request.
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
        }

        return false;
    }


    private void videoStarted(string aAdNetwork) {
        GameManager.debugLog("videoStarted");
        GameManager.Manager.reportAdsView(true, aAdNetwork);
    }

    private void videoFinished(string aAdNetwork, bool aAdsWasShown) {
        GameManager.debugLog("videoFinished(): ad shown --> " + aAdsWasShown);
        // Only a shown ad refreshes the last-played time and reports completion.
        if (aAdsWasShown)
        {
            GameManager.Manager.RefreshLastAdPlayed();
			GameManager.Manager.reportAdsView(false, aAdNetwork);
        }
    }
        
    private void OnVideoStarted() { videoStarted(AD_ADCOLONY_PROVIDER_NAME); }
    private void OnVideoFinished(bool aAdsWasShown) { videoFinished(AD_ADCOLONY_PROVIDER_NAME, aAdsWasShown); }
    private void didCloseInterstitial(ChartboostSDK.CBLocation location) {
        GameManager.debugLog("CB::didCloseInterstitial(): " + location);
        // Every Chartboost close counts as a shown ad, because true is always passed.
        videoFinished(AD_CHARTBOOST_PROVIDER_NAME, true);
    }
    
}
