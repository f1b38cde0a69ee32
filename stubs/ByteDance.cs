// Stand-in for the ByteDance ad SDK (ByteDance.Union): an ad service that can't be reached here. Only
// the members ByteDanceMethod calls; a load succeeds unless the network is down
// (Application.internetReachability) and gives a new ad object, whose video plays to its end.
using UnityEngine;

namespace ByteDance.Union {
	public interface IRewardVideoAdListener {
		void OnError(int code, string message);
		void OnRewardVideoAdLoad(RewardVideoAd ad);
	}

	public interface IFullScreenVideoAdListener {
		void OnError(int code, string message);
		void OnFullScreenVideoAdLoad(FullScreenVideoAd ad);
	}

	public interface IRewardAdInteractionListener {
		void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
		void OnAdClose();
	}

	public interface IFullScreenVideoAdInteractionListener {
		void OnAdClose();
	}

	public static class SDK {
		public static void Init(string appId) {
			Debug.Log("ByteDance SDK: started " + appId);
		}

		public static AdNative CreateAdNative() {
			return new AdNative();
		}
	}

	public class AdSlot {
		public string CodeId { get; private set; }

		public class Builder {
			readonly AdSlot slot = new AdSlot();

			public Builder SetCodeId(string codeId) {
				slot.CodeId = codeId;
				return this;
			}

			public AdSlot Build() {
				return slot;
			}
		}
	}

	public class AdNative {
		static bool Online() {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public void LoadRewardVideoAd(AdSlot adSlot, IRewardVideoAdListener listener) {
			if (Online()) {
				listener.OnRewardVideoAdLoad(new RewardVideoAd());
			} else {
				listener.OnError(-2, "network error");
			}
		}

		public void LoadFullScreenVideoAd(AdSlot adSlot, IFullScreenVideoAdListener listener) {
			if (Online()) {
				listener.OnFullScreenVideoAdLoad(new FullScreenVideoAd());
			} else {
				listener.OnError(-2, "network error");
			}
		}
	}

	public class RewardVideoAd {
		IRewardAdInteractionListener listener;

		public void SetRewardAdInteractionListener(IRewardAdInteractionListener listener) {
			this.listener = listener;
		}

		/// <summary>
		/// The video plays to its end and earns its reward.
		/// </summary>
		public void ShowRewardVideoAd() {
			listener.OnRewardVerify(true, 1, "reward");
			listener.OnAdClose();
		}
	}

	public class FullScreenVideoAd {
		IFullScreenVideoAdInteractionListener listener;

		public void SetFullScreenVideoAdInteractionListener(IFullScreenVideoAdInteractionListener listener) {
			this.listener = listener;
		}

		public void ShowFullScreenVideoAd() {
			listener.OnAdClose();
		}
	}
}
