using UnityEngine;

/// <summary>
/// Wraps the Vungle banner, interstitial and rewarded video placements behind the BasicAdNetwork calls
/// that AdvertisementMgr rotates through.
/// </summary>
public class VungleMethods : BasicAdNetwork {
	public string appId = string.Empty;
	public string bannerId = string.Empty;
	public string interstitialId = string.Empty;
	public string rewardedVideoId = string.Empty;
	/// <summary>
	/// Set by HandleAdPlayable once the banner placement has loaded.
	/// </summary>
	public bool bannerAdLoaded;

	public override void InitNetwork() {
		Vungle.init(appId);

		Debug.Log(string.Format("Vungle's appId ={0}", appId));
		// The handlers are attached before the first load so that no load result is missed.
		Vungle.adPlayableEvent += HandleAdPlayable;
		Vungle.onAdFinishedEvent += HandleAdFinished;

		RequestAd(bannerId);
		RequestAd(interstitialId);
		RequestAd(rewardedVideoId);
	}

	public void RequestAd(string placementId) {
		if (placementId == bannerId) {
			Vungle.loadBanner(placementId);
		} else {
			Vungle.loadAd(placementId);
		}
	}

	public override bool ShowBannerAd() {
		if (bannerAdLoaded) {
			Vungle.showBanner(bannerId);
			return true;
		}

		return false;
	}

	public override void HideBannerAd() {
		Vungle.closeBanner(bannerId);
	}

	public override bool IsInterstitialAdReady() {
		return Vungle.isAdvertAvailable(interstitialId);
	}

	public override bool IsRewardedVideoReady() {
		return Vungle.isAdvertAvailable(rewardedVideoId);
	}

	public override bool ShowInterstitialAd() {
		return PlayAd(interstitialId);
	}

	public override bool ShowRewardedVideo() {
		return PlayAd(rewardedVideoId);
	}

	private bool PlayAd(string placementId) {
		if (Vungle.isAdvertAvailable(placementId)) {
			Vungle.playAd(placementId);
			return true;
		}

		return false;
	}

	#region EVENTS
	public void HandleAdPlayable(string placementId, bool playable) {
		Debug.Log("Vungle HandleAdPlayable event received for " + placementId + ": " + playable);
		if (placementId == bannerId) {
			bannerAdLoaded = playable;
		}
		// A failed load is requested again later.
		if (!playable) {
			AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { RequestAd(placementId); });
		}
	}

	public void HandleAdFinished(string placementId, AdFinishedEventArgs args) {
		Debug.Log("Vungle HandleAdFinished event received for " + placementId);
		if (placementId == rewardedVideoId) {
			if (args.IsCompletedView) {
				AdvertisementMgr.Instance.HandleRewardBasedVideoRewarded();
			}
			AdvertisementMgr.Instance.HandleRewardBasedVideoClosed();
		}
		// The played ad is used up, so the next one is loaded.
		RequestAd(placementId);
	}
	#endregion
}
