using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Wraps the Unity Ads interstitial and rewarded video placements behind the BasicAdNetwork calls that
/// AdvertisementMgr rotates through. The SDK loads its placements itself, so nothing is requested here.
/// </summary>
public class UnityAdsMethods : BasicAdNetwork {
	public string appId = string.Empty;
	public string interstitialId = "video";
	public string rewardedVideoId = "rewardedVideo";
	private bool testMode = false;

	public void SetTestMode(bool value) {
		testMode = value;
	}

	public override void InitNetwork() {
		// Initialize starts loading every placement, and the SDK loads the next one after each show.
		Advertisement.Initialize(appId, testMode);

		Debug.Log(string.Format("UnityAds's appId ={0}", appId));
	}

	public override bool IsInterstitialAdReady() {
		return Advertisement.IsReady(interstitialId);
	}

	public override bool IsRewardedVideoReady() {
		return Advertisement.IsReady(rewardedVideoId);
	}

	public override bool ShowInterstitialAd() {
		return Show(interstitialId, HandleInterstitialResult);
	}

	public override bool ShowRewardedVideo() {
		return Show(rewardedVideoId, HandleRewardedVideoResult);
	}

	private bool Show(string placementId, System.Action<ShowResult> resultCallback) {
		if (Advertisement.IsReady(placementId)) {
			ShowOptions options = new ShowOptions();
			options.resultCallback = resultCallback;
			Advertisement.Show(placementId, options);
			return true;
		}

		return false;
	}

	#region EVENTS
	public void HandleInterstitialResult(ShowResult result) {
		Debug.Log("UnityAds HandleInterstitialResult event received: " + result);
	}

	public void HandleRewardedVideoResult(ShowResult result) {
		Debug.Log("UnityAds HandleRewardedVideoResult event received: " + result);
		// Only a video watched to its end earns the reward. The game is told about the close either way.
		if (result == ShowResult.Finished) {
			AdvertisementMgr.Instance.HandleRewardBasedVideoRewarded();
		}
		AdvertisementMgr.Instance.HandleRewardBasedVideoClosed();
	}
	#endregion
}
