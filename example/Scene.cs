// The start: plays Unity's part. It sets the bundle id, builds the scene's objects as the scene would,
// runs frames and calls the code as the game would. Usage: Example [bundle id] [--test-mode]
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using WellaZo;

public static class Scene {
	// The manager's inspector field is set before it wakes.
	public static AdvertisementMgr CreateAdvertisementMgr(bool testMode) {
		GameObject adObject = new GameObject("AdvertisementMgr");
		adObject.SetActive(false);
		AdvertisementMgr mgr = adObject.AddComponent<AdvertisementMgr>();
		mgr.TestMode = testMode;
		adObject.SetActive(true);
		return mgr;
	}

	// The store screen, its pack prefab, the purchaser and the utilities; it fills its Panel at the next frame.
	public static Transform CreateStore() {
		GameObject packPrefab = new GameObject("HeartPack");
		packPrefab.AddComponent<Button>();
		foreach (string child in new string[] { "Value", "PriceString" }) {
			GameObject text = new GameObject(child);
			text.AddComponent<Text>();
			text.transform.SetParent(packPrefab.transform, false);
		}
		new GameObject("InAppPurchaser").AddComponent<InAppPurchaser>();
		new GameObject("Utilities").AddComponent<Utilities>();
		GameObject store = new GameObject("Store");
		new GameObject("Panel").transform.SetParent(store.transform, false);
		store.AddComponent<StoreUIController>().packPrefab = packPrefab;
		return store.transform.Find("Panel");
	}

	static void Main(string[] args) {
		Application.identifier = args.Length > 0 && !args[0].StartsWith("--") ? args[0] : "com.wellazo.hearts";
		AdvertisementMgr mgr = CreateAdvertisementMgr(Array.IndexOf(args, "--test-mode") >= 0);
		mgr.OnAdRewarded += delegate { Debug.Log("Game: OnAdRewarded"); };
		mgr.OnAdClosed += delegate { Debug.Log("Game: OnAdClosed"); };
		Engine.Frame();

		XmlDocument config = new XmlDocument();
		config.Load(AppContext.BaseDirectory + "Resources/Advertisement.xml");
		int interval = int.Parse(config.DocumentElement.Attributes["showInterstitialAdInterval"].Value);
		for (int i = 1; i <= interval; i++) {
			Debug.Log("Game: ShowInterstitialAd #" + i + " -> " + mgr.ShowInterstitialAd());
		}
		Debug.Log("Game: ShowRewardedVideo -> " + mgr.ShowRewardedVideo());
		Debug.Log("Game: ShowBannerAd -> " + mgr.ShowBannerAd());
		Debug.Log("Game: HideBannerAd");
		mgr.HideBannerAd();

		Transform panel = CreateStore();
		Engine.Frame();
		for (int i = 0; i < panel.childCount; i++) {
			Transform entry = panel.GetChild(i);
			Debug.Log("Store: " + entry.Find("Value").GetComponent<Text>().text + " hearts for " + entry.Find("PriceString").GetComponent<Text>().text);
		}
		Debug.Log("Game: clicking the first pack");
		panel.GetChild(0).GetComponent<Button>().onClick.Invoke();
	}
}
