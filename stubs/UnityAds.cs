// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): an ad service that can't be reached here.
// Only the members UnityAdsMethods calls. As the SDK does, it loads its placements itself once
// initialised, and again after each show; they are not ready while the network is down.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool initialized;

		public static void Initialize(string gameId, bool testMode) {
			initialized = true;
			Debug.Log("Advertisement: initialized " + gameId + ", testMode " + testMode);
		}

		public static bool IsReady(string placementId) {
			return initialized && Application.internetReachability != NetworkReachability.NotReachable;
		}

		/// <summary>
		/// The video plays to its end.
		/// </summary>
		public static void Show(string placementId, ShowOptions options) {
			options.resultCallback(IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed);
		}

		internal static void Reset() {
			initialized = false;
		}
	}
}
