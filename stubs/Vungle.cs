// Stand-in for the Vungle SDK: an ad service that can't be reached here. Only the members VungleMethods
// calls; a load succeeds unless the network is down (Application.internetReachability), which it
// reports with adPlayableEvent, and a played ad is used up until the next load.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs {
	public bool IsCompletedView;
}

public static class Vungle {
	public static event Action<string, bool> adPlayableEvent;
	public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;
	static readonly HashSet<string> loaded = new HashSet<string>();
	static readonly HashSet<string> bannersOnScreen = new HashSet<string>();

	public static void init(string appId) {
		Debug.Log("Vungle: initialized " + appId);
	}

	public static void loadAd(string placementId) {
		bool playable = Application.internetReachability != NetworkReachability.NotReachable;
		if (playable) {
			loaded.Add(placementId);
		}
		adPlayableEvent?.Invoke(placementId, playable);
	}

	public static bool isAdvertAvailable(string placementId) {
		return loaded.Contains(placementId);
	}

	/// <summary>
	/// The ad plays to its end.
	/// </summary>
	public static void playAd(string placementId) {
		if (loaded.Remove(placementId)) {
			onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = true });
		}
	}

	public static void loadBanner(string placementId) {
		loadAd(placementId);
	}

	public static void showBanner(string placementId) {
		if (isAdvertAvailable(placementId) && bannersOnScreen.Add(placementId)) {
			Debug.Log("Vungle: banner " + placementId + " on screen");
		}
	}

	public static void closeBanner(string placementId) {
		if (bannersOnScreen.Remove(placementId)) {
			Debug.Log("Vungle: banner " + placementId + " off screen");
		}
	}

	internal static void Reset() {
		adPlayableEvent = null;
		onAdFinishedEvent = null;
		loaded.Clear();
		bannersOnScreen.Clear();
	}
}
