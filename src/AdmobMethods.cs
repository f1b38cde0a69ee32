/*
 * Wraps the Google Mobile Ads plugin for banner, interstitial and rewarded video ads behind the
 * BasicAdNetwork overrides that AdvertisementMgr calls. InitNetwork initializes the SDK with
 * appId, then loads each ad type whose id is not empty. A failed load schedules a retry through
 * AdvertisementMgr after RELOAD_AD_DELAY seconds. Closing an interstitial or rewarded video
 * requests the next one, so each slot is refilled without the caller asking. Rewarded and closed
 * video events are forwarded to AdvertisementMgr, which raises its own events for game code.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobMethods : BasicAdNetwork {
	public string appId = string.Empty;
	/// <summary>
	/// These defaults stay in place when AdvertisementMgr runs in TestMode, because it then copies
	/// only appId from the config.
	/// </summary>
	public string bannerId = "ca-app-pub-3940256099942544/6300978111";
	public string interstitialId = "ca-app-pub-3940256099942544/5224354917";
	public string rewardedVideoId = "ca-app-pub-3940256099942544/1033173712";
	/// <summary>
	/// Set only by the banner's loaded event, and no handler here clears it again; ShowBannerAd
	/// refuses to show until it is true.
	/// </summary>
	public bool bannerAdLoaded;

	private BannerView bannerView;
	private InterstitialAd interstitialAd;
	/// <summary>
	/// Taken from the shared RewardBasedVideoAd.Instance, so unlike the banner and interstitial it
	/// is not rebuilt on each request.
	/// </summary>
	private RewardBasedVideoAd rewardBasedVideoAd;
	private AdRequest request = new AdRequest.Builder ().Build ();
	private AdPosition bannerPosition = AdPosition.TopLeft;

	void Start () {
		bannerAdLoaded = false;
	}

	void Update () {
	
	}

	public override void InitNetwork() {
		MobileAds.Initialize (appId);

		Debug.Log(string.Format("Admob's appId ={0}", appId));
		#region Banner Ads
		RequestBanner ();
		#endregion

		#region Interstitial Ads
		RequestInterstitial();
		#endregion

		#region Rewarded video Ads
		// The handlers are attached before the first load so its loaded or failed event is not
		// missed, and RequestRewardBasedVideo needs the instance set here.
		InitRewardedVideo ();
		RequestRewardBasedVideo();
		#endregion
	}

	private void InitRewardedVideo() {
		rewardBasedVideoAd = RewardBasedVideoAd.Instance;
		rewardBasedVideoAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
		rewardBasedVideoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideoAd.OnAdOpening += HandleRewardBasedVideoOpened;
		rewardBasedVideoAd.OnAdStarted += HandleRewardBasedVideoStarted;
		rewardBasedVideoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
		rewardBasedVideoAd.OnAdClosed += HandleRewardBasedVideoClosed;
		rewardBasedVideoAd.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
	}

	#region Banner ad

	/// <summary>
	/// Replaces any current banner: the old view is destroyed before a new, hidden one is created
	/// and loaded, so at most one banner view is held. An empty id turns banners off.
	/// </summary>
	public void RequestBanner() {
		if (bannerId == string.Empty) {
			return;
		}

		Debug.Log (bannerId);
		if (bannerView != null) {
			bannerView.Destroy ();
		}
		// Create a banner ad at the bottom of the screen.
		bannerView = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Bottom);

		// Register for ad events.
		bannerView.OnAdLoaded += HandleAdLoaded;
		bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
		bannerView.OnAdOpening += HandleAdOpened;
		bannerView.OnAdClosed += HandleAdClosed;
		bannerView.OnAdLeavingApplication += HandleAdLeftApplication;

		// Hide the banner ad initially
		bannerView.Hide ();

		// Load the banner with the request.
		bannerView.LoadAd(CreateAdRequest());
	}

	#endregion

	#region Interstitial ad

	/// <summary>
	/// Each request destroys the previous interstitial and builds a new one with fresh handlers,
	/// which is why the closed handler calls back in here.
	/// </summary>
	public void RequestInterstitial() {
		if (interstitialId == string.Empty) {
			return;
		}

		Debug.Log (interstitialId);
		if (interstitialAd != null) {
			interstitialAd.Destroy ();
		}
		// Create an interstitial.
		interstitialAd = new InterstitialAd(interstitialId);

		// Register for ad events.
		interstitialAd.OnAdLoaded += HandleInterstitialLoaded;
		interstitialAd.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitialAd.OnAdOpening += HandleInterstitialOpened;
		interstitialAd.OnAdClosed += HandleInterstitialClosed;
		interstitialAd.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// Load an interstitial ad.
		interstitialAd.LoadAd(CreateAdRequest());
	}
	#endregion

	#region Rewarded Ad
	/// <summary>
	/// Reuses the shared instance and passes the id with each load, so InitRewardedVideo must have
	/// run first.
	/// </summary>
	public void RequestRewardBasedVideo() {
		if (rewardedVideoId == string.Empty) {
			return;
		}

		Debug.Log (rewardedVideoId);
		// Load the rewarded video ad with the request.
		rewardBasedVideoAd.LoadAd(CreateAdRequest(), rewardedVideoId);
	}
	#endregion

	/// <summary>
	/// Builds a new, empty request for every load.
	/// </summary>
	private AdRequest CreateAdRequest() {
		return new AdRequest.Builder ().Build ();
	}

	/// <summary>
	/// Returns false until the banner has reported a load, which lets the manager move on to the
	/// next network.
	/// </summary>
	public override bool ShowBannerAd() 
	{
		if ((bannerView != null) && bannerAdLoaded)
		{
			bannerView.Show ();
			return true;
		}

		return false;
	}
		
	public override void HideBannerAd() {
		if (bannerView != null) {
			bannerView.Hide ();
		}
	}

	public override bool IsInterstitialAdReady()
	{
		return (interstitialAd != null) && interstitialAd.IsLoaded ();
	}

	public override bool IsRewardedVideoReady() {
		return rewardBasedVideoAd.IsLoaded();
	}
 
	public override bool ShowInterstitialAd() {
		if (interstitialAd != null && interstitialAd.IsLoaded()) {
		    interstitialAd.Show(); 
			return true;
		}

		return false;
	}

	public override bool ShowRewardedVideo() {
		if (rewardBasedVideoAd.IsLoaded())
		{
			rewardBasedVideoAd.Show();
			return true;
		}

		Debug.Log("Reward based video ad is not ready yet");
		return false;
	}
		
	#region EVENTS

	#region Banner Ad's events
	/// <summary>
	/// Marks the banner as showable.
	/// </summary>
	public void HandleAdLoaded(object sender, System.EventArgs args) {
		bannerAdLoaded = true;

		Debug.Log("HandleAdLoaded event received.");
	}

	/// <summary>
	/// This class is not a MonoBehaviour, so the retry runs through the manager's coroutine
	/// scheduler after RELOAD_AD_DELAY seconds and rebuilds the banner.
	/// </summary>
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Debug.Log("HandleFailedToReceiveAd event received with message: " +
			args.Message);
		// Handle the ad failed to load event.
		AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { RequestBanner(); });
	}

	public void HandleAdOpened(object sender, System.EventArgs args) {
		Debug.Log("HandleAdOpened event received");
	}

	public void HandleAdClosed(object sender, System.EventArgs args) {
		Debug.Log("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication(object sender, System.EventArgs args) {
		Debug.Log("HandleAdLeftApplication event received");
	}
	#endregion

	#region Interstitial Ad's events
	public void HandleInterstitialLoaded(object sender, System.EventArgs args) {
		Debug.Log("HandleInterstitialLoaded event received.");
	}

	/// <summary>
	/// Same delayed retry as the banner, rebuilding the interstitial.
	/// </summary>
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Debug.Log("HandleInterstitialFailedToLoad event received with message: " +
			args.Message);

		// Handle the ad failed to load event.
		AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { RequestInterstitial(); });
	}

	public void HandleInterstitialOpened(object sender, System.EventArgs args) {
		Debug.Log("HandleInterstitialOpened event received");
	}

	/// <summary>
	/// Loads the next interstitial at once so one is ready for the following show.
	/// </summary>
	public void HandleInterstitialClosed(object sender, System.EventArgs args)
	{
		Debug.Log("HandleInterstitialClosed event received");
		RequestInterstitial ();
	}

	public void HandleInterstitialLeftApplication(object sender, System.EventArgs args) {
		Debug.Log("HandleInterstitialLeftApplication event received");
	}

	#endregion

	#region RewardBasedVideo Ad's events
	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
	{
		Debug.Log ("HandleRewardBasedVideoLoaded event received");
	}

	/// <summary>
	/// Retries the load after RELOAD_AD_DELAY seconds through the manager.
	/// </summary>
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log(
			"HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);

		AdvertisementMgr.Instance.Schedule(RELOAD_AD_DELAY, delegate { RequestRewardBasedVideo(); });
	}

	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
	{
		Debug.Log ("HandleRewardBasedVideoOpened event received");
	}

	public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
	{
		Debug.Log ("HandleRewardBasedVideoStarted event received");
	}

	/// <summary>
	/// Tells the manager first, then starts loading the next video.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
	{
		AdvertisementMgr.Instance.HandleRewardBasedVideoClosed();
		RequestRewardBasedVideo();
		Debug.Log ("HandleRewardBasedVideoClosed event received");
	}

	/// <summary>
	/// Raises the manager's OnAdRewarded event; the reward type and amount are only logged, not
	/// passed on.
	/// </summary>
	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		AdvertisementMgr.Instance.HandleRewardBasedVideoRewarded ();
		string type = args.Type;
		double amount = args.Amount;
		Debug.Log("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoLeftApplication event received");
	}
	#endregion

	#endregion
}
