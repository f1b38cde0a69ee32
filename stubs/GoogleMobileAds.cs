// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): an ad service that can't be
// reached here. Only the members AdmobMethods calls; a load succeeds unless the network is down
// (Application.internetReachability), and a shown ad is used up until the next load.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public static class MobileAds {
		public static void Initialize(string appId) {
			Debug.Log("MobileAds: initialized with " + appId);
		}
	}

	public class AdRequest {
		public class Builder {
			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}

	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition {
		Bottom,
		TopLeft
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message;
	}

	public class Reward : EventArgs {
		public string Type;
		public double Amount;
	}

	/// <summary>
	/// The events and load state that the banner, the interstitial and the rewarded video share.
	/// </summary>
	public abstract class AdBase {
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;
		bool loaded;

		public bool IsLoaded() {
			return loaded;
		}

		/// <summary>
		/// Releases the ad: it is no longer loaded, and a banner leaves the screen.
		/// </summary>
		public void Destroy() {
			loaded = false;
			BannerView.onScreen.Remove(this as BannerView);
		}

		protected void Load() {
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
				return;
			}
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		protected void Open() {
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
		}

		protected void Close() {
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class BannerView : AdBase {
		/// <summary>
		/// The banners on screen now.
		/// </summary>
		public static readonly HashSet<BannerView> onScreen = new HashSet<BannerView>();

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) {
		}

		public void LoadAd(AdRequest request) {
			Load();
		}

		public void Show() {
			if (onScreen.Add(this)) {
				Debug.Log("BannerView: on screen");
			}
		}

		public void Hide() {
			if (onScreen.Remove(this)) {
				Debug.Log("BannerView: off screen");
			}
		}
	}

	public class InterstitialAd : AdBase {
		public InterstitialAd(string adUnitId) {
		}

		public void LoadAd(AdRequest request) {
			Load();
		}

		public void Show() {
			Open();
			Close();
		}
	}

	public class RewardBasedVideoAd : AdBase {
		public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd(AdRequest request, string adUnitId) {
			Load();
		}

		/// <summary>
		/// The video plays to its end and earns its reward.
		/// </summary>
		public void Show() {
			Open();
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
			Close();
		}

		internal static void Reset() {
			Instance = new RewardBasedVideoAd();
			BannerView.onScreen.Clear();
		}
	}
}
