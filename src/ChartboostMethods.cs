/*
 * Adapts the static Chartboost SDK to BasicAdNetwork, using only the Default location. InitNetwork
 * starts the SDK with the app id and signature, subscribes five handlers to its static events and
 * then caches one interstitial and one rewarded video. Readiness and shows go through
 * hasInterstitial and hasRewardedVideo. A dismissed ad is cached again at once, and a failed cache
 * is retried after RELOAD_AD_DELAY through AdvertisementMgr.Instance.Schedule.
 */
using UnityEngine;
using ChartboostSDK;

/// <summary>
/// Wraps the Chartboost interstitial and rewarded video at the default location behind the
/// BasicAdNetwork calls that AdvertisementMgr rotates through.
/// </summary>
public class ChartboostMethods : BasicAdNetwork {
	public string appId = string.Empty;
	public string appSignature = string.Empty;

	/// <summary>
	/// The events are static: each call adds all five handlers again, so after two calls every
	/// event runs its handler twice.
	/// </summary>
	public override void InitNetwork() {
		Chartboost.CreateWithAppId(appId, appSignature);

		Debug.Log(string.Format("Chartboost's appId ={0}", appId));
		// The handlers are attached before the first cache so that no load result is missed.
		Chartboost.didDismissInterstitial += HandleInterstitialDismissed;
		Chartboost.didFailToLoadInterstitial += HandleInterstitialFailedToLoad;
		Chartboost.didCompleteRewardedVideo += HandleRewardedVideoCompleted;
		Chartboost.didDismissRewardedVideo += HandleRewardedVideoDismissed;
		Chartboost.didFailToLoadRewardedVideo += HandleRewardedVideoFailedToLoad;

		Chartboost.cacheInterstitial(CBLocation.Default);
		Chartboost.cacheRewardedVideo(CBLocation.Default);
	}

	public override bool IsInterstitialAdReady() {
		return Chartboost.hasInterstitial(CBLocation.Default);
	}

	public override bool IsRewardedVideoReady() {
		return Chartboost.hasRewardedVideo(CBLocation.Default);
	}

	public override bool ShowInterstitialAd() {
		if (Chartboost.hasInterstitial(CBLocation.Default)) {
			Chartboost.showInterstitial(CBLocation.Default);
			return true;
		}

		return false;
	}

	public override bool ShowRewardedVideo() {
		if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
			Chartboost.showRewardedVideo(CBLocation.Default);
			return true;
		}

		return false;
	}

	#region EVENTS

	#region Interstitial Ad's events
	public void HandleInterstitialDismissed(CBLocation location) {
		Debug.Log("Chartboost HandleInterstitialDismissed event received");
		Chartboost.cacheInterstitial(location);
	}

	public void HandleInterstitialFailedToLoad(CBLocation location, CBImpressionError error) {
		Debug.Log("Chartboost HandleInterstitialFailedToLoad event received with error: " + error);
		// The closure keeps the failed location, so the delayed retry caches that same location.
		AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { Chartboost.cacheInterstitial(location); });
	}
	#endregion

	#region Rewarded video Ad's events
	/// <summary>
	/// The reward amount reaches only the log; the manager is called without it.
	/// </summary>
	public void HandleRewardedVideoCompleted(CBLocation location, int reward) {
		AdvertisementMgr.Instance.HandleRewardBasedVideoRewarded();
		Debug.Log("Chartboost HandleRewardedVideoCompleted event received for " + reward);
	}

	public void HandleRewardedVideoDismissed(CBLocation location) {
		// The close reaches the manager before the next video is cached.
		AdvertisementMgr.Instance.HandleRewardBasedVideoClosed();
		Chartboost.cacheRewardedVideo(location);
		Debug.Log("Chartboost HandleRewardedVideoDismissed event received");
	}

	public void HandleRewardedVideoFailedToLoad(CBLocation location, CBImpressionError error) {
		Debug.Log("Chartboost HandleRewardedVideoFailedToLoad event received with error: " + error);
		AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { Chartboost.cacheRewardedVideo(location); });
	}
	#endregion

	#endregion
}
