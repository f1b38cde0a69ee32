// Stand-in for the Chartboost SDK (ChartboostSDK): an ad service that can't be reached here. Only the
// members ChartboostMethods calls; a cache succeeds unless the network is down
// (Application.internetReachability), and a shown ad is used up until the next cache.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK {
	public class CBLocation {
		public static readonly CBLocation Default = new CBLocation();
	}

	public enum CBImpressionError {
		NoAdFound
	}

	public static class Chartboost {
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
		static readonly HashSet<CBLocation> rewardedVideos = new HashSet<CBLocation>();

		public static void CreateWithAppId(string appId, string appSignature) {
			Debug.Log("Chartboost: started " + appId + " signed " + appSignature);
		}

		public static void cacheInterstitial(CBLocation location) {
			Cache(interstitials, location, didFailToLoadInterstitial);
		}

		public static bool hasInterstitial(CBLocation location) {
			return interstitials.Contains(location);
		}

		public static void showInterstitial(CBLocation location) {
			if (interstitials.Remove(location)) {
				didDismissInterstitial?.Invoke(location);
			}
		}

		public static void cacheRewardedVideo(CBLocation location) {
			Cache(rewardedVideos, location, didFailToLoadRewardedVideo);
		}

		public static bool hasRewardedVideo(CBLocation location) {
			return rewardedVideos.Contains(location);
		}

		/// <summary>
		/// The video plays to its end and earns its reward.
		/// </summary>
		public static void showRewardedVideo(CBLocation location) {
			if (rewardedVideos.Remove(location)) {
				didCompleteRewardedVideo?.Invoke(location, 1);
				didDismissRewardedVideo?.Invoke(location);
			}
		}

		static void Cache(HashSet<CBLocation> cached, CBLocation location, Action<CBLocation, CBImpressionError> failed) {
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				cached.Add(location);
			} else {
				failed?.Invoke(location, CBImpressionError.NoAdFound);
			}
		}

		internal static void Reset() {
			didDismissInterstitial = null;
			didFailToLoadInterstitial = null;
			didCompleteRewardedVideo = null;
			didDismissRewardedVideo = null;
			didFailToLoadRewardedVideo = null;
			interstitials.Clear();
			rewardedVideos.Clear();
		}
	}
}
