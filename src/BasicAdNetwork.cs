/*
 * Base for every ad network adapter: each virtual member does nothing or returns false, so a
 * network reports no ad ready until it overrides them.
 */
using UnityEngine;

public class BasicAdNetwork {

	/// <summary>
	/// Seconds before a failed load is retried, passed to AdvertisementMgr.Schedule.
	/// </summary>
	public const int RELOAD_AD_DELAY = 10;

	// Use this for initialization
	public BasicAdNetwork() {
	}

	public virtual void InitNetwork() {

	}

	public virtual bool ShowBannerAd() {
		return false;
	}

	public virtual void HideBannerAd() {
		
	}

	public virtual bool IsInterstitialAdReady() {
		return false;
	}

	public virtual bool IsRewardedVideoReady() {
		return false;
	}

	public virtual bool ShowInterstitialAd() {
		return false;
	}

	public virtual bool ShowRewardedVideo() {
		return false;
	}

	public virtual bool isAdReady() {
		return false;
	}
}
