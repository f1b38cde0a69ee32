/*
 * Adapts the ByteDance SDK to BasicAdNetwork by holding at most one loaded ad of each kind.
 * InitNetwork starts the SDK, creates the AdNative that every request goes through and asks for
 * both ads. Each load callback attaches this object as the ad's interaction listener and stores
 * the ad, which makes the matching Is...Ready true. A show takes the stored ad and empties the
 * field, and the close handlers request the next one. Failed loads are retried after
 * RELOAD_AD_DELAY through AdvertisementMgr.Instance.Schedule.
 */
using UnityEngine;
using ByteDance.Union;

/// <summary>
/// Wraps the ByteDance full-screen video (the interstitial) and rewarded video behind the
/// BasicAdNetwork calls that AdvertisementMgr rotates through. Banners are not shown for this network.
/// </summary>
public class ByteDanceMethod : BasicAdNetwork, IRewardVideoAdListener, IFullScreenVideoAdListener,
	IRewardAdInteractionListener, IFullScreenVideoAdInteractionListener {
	public string appId = string.Empty;
	public string bannerId = string.Empty;
	public string interstitialId = string.Empty;
	public string rewardedVideoId = string.Empty;

	private AdNative adNative;
	/// <summary>
	/// Each loaded ad is shown once. The field is null until the next one has loaded.
	/// </summary>
	private FullScreenVideoAd fullScreenVideoAd;
	private RewardVideoAd rewardVideoAd;

	/// <summary>
	/// Must run before any request or show: RequestInterstitial and RequestRewardedVideo use
	/// adNative and throw NullReferenceException while it is still null.
	/// </summary>
	public override void InitNetwork() {
		SDK.Init(appId);
		adNative = SDK.CreateAdNative();

		Debug.Log(string.Format("ByteDance's appId ={0}", appId));
		RequestInterstitial();
		RequestRewardedVideo();
	}

	public void RequestInterstitial() {
		adNative.LoadFullScreenVideoAd(new AdSlot.Builder().SetCodeId(interstitialId).Build(), this);
	}

	public void RequestRewardedVideo() {
		adNative.LoadRewardVideoAd(new AdSlot.Builder().SetCodeId(rewardedVideoId).Build(), this);
	}

	public override bool IsInterstitialAdReady() {
		return fullScreenVideoAd != null;
	}

	public override bool IsRewardedVideoReady() {
		return rewardVideoAd != null;
	}

	public override bool ShowInterstitialAd() {
		if (fullScreenVideoAd == null) {
			return false;
		}

		// The field is cleared before the show, because the close handler loads the next ad into it.
		FullScreenVideoAd ad = fullScreenVideoAd;
		fullScreenVideoAd = null;
		ad.ShowFullScreenVideoAd();
		return true;
	}

	public override bool ShowRewardedVideo() {
		if (rewardVideoAd == null) {
			return false;
		}

		RewardVideoAd ad = rewardVideoAd;
		rewardVideoAd = null;
		ad.ShowRewardVideoAd();
		return true;
	}

	#region EVENTS

	#region Interstitial Ad's events
	/// <summary>
	/// Both listener interfaces declare OnError(int, string), so each is implemented explicitly and
	/// a failure retries only its own kind of ad.
	/// </summary>
	void IFullScreenVideoAdListener.OnError(int code, string message) {
		Debug.Log("ByteDance interstitial OnError event received with message: " + message);
		AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { RequestInterstitial(); });
	}

	public void OnFullScreenVideoAdLoad(FullScreenVideoAd ad) {
		Debug.Log("ByteDance OnFullScreenVideoAdLoad event received");
		// The listener is attached before the ad is stored, so the close and reward callbacks of a
		// shown ad come back to this object.
		ad.SetFullScreenVideoAdInteractionListener(this);
		fullScreenVideoAd = ad;
	}

	/// <summary>
	/// Only the next ad is requested here; the manager is not told of an interstitial's close.
	/// </summary>
	void IFullScreenVideoAdInteractionListener.OnAdClose() {
		Debug.Log("ByteDance interstitial OnAdClose event received");
		RequestInterstitial();
	}
	#endregion

	#region Rewarded video Ad's events
	void IRewardVideoAdListener.OnError(int code, string message) {
		Debug.Log("ByteDance rewarded video OnError event received with message: " + message);
		AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { RequestRewardedVideo(); });
	}

	public void OnRewardVideoAdLoad(RewardVideoAd ad) {
		Debug.Log("ByteDance OnRewardVideoAdLoad event received");
		ad.SetRewardAdInteractionListener(this);
		rewardVideoAd = ad;
	}

	public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName) {
		Debug.Log("ByteDance OnRewardVerify event received for " + rewardAmount + " " + rewardName);
		// A false verification gives no reward, but the close still reaches the manager in
		// OnAdClose.
		if (rewardVerify) {
			AdvertisementMgr.Instance.HandleRewardBasedVideoRewarded();
		}
	}

	void IRewardAdInteractionListener.OnAdClose() {
		Debug.Log("ByteDance rewarded video OnAdClose event received");
		AdvertisementMgr.Instance.HandleRewardBasedVideoClosed();
		RequestRewardedVideo();
	}
	#endregion

	#endregion
}
