/*
 * Runs the advertisement manager and the heart store on a freshly built scene and checks what they
 * log and the events they raise. A static constructor starts a loopback HTTP responder and points
 * http_proxy at it, so each config download gets remoteConfig as its body, or a 404 when that is
 * null, and the requested URL is recorded. Each test gets a new instance that resets the engine
 * and bundle id and sends Console output into a StringWriter, which Logged drains. Parallel runs
 * are turned off because every test shares Console, Application and these static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using WellaZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of ../shared/JOBS.md, on the scene that the example builds; each test is a fresh launch.
/// </summary>
public class JobTests : IDisposable {
	static readonly string resources = AppContext.BaseDirectory + "Resources/";
	/// <summary>
	/// What the config server answers; null answers 404.
	/// </summary>
	static string remoteConfig, requested;
	/// <summary>
	/// Per network, in the default sort: what its interstitial and its rewarded video log when shown.
	/// </summary>
	static readonly string[][] shows = {
		new[] { "HandleInterstitialClosed", "HandleRewardBasedVideoRewarded" },
		new[] { "UnityAds HandleInterstitialResult", "UnityAds HandleRewardedVideoResult" },
		new[] { "for INTERSTITIAL-", "for REWARDED-" },
		new[] { "Chartboost HandleInterstitialDismissed", "Chartboost HandleRewardedVideoCompleted" },
		new[] { "ByteDance interstitial OnAdClose", "ByteDance OnRewardVerify" },
	};
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the real console before
	/// SetOut replaces it, and Dispose can put it back.
	/// </summary>
	readonly TextWriter stdout = Console.Out;
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// Collects "rewarded" and "closed" in the order the manager raises them, so tests can check
	/// the order.
	/// </summary>
	readonly List<string> events = new List<string>();

	/// <summary>
	/// The config server is a proxy on 127.0.0.1, which http_proxy points at.
	/// </summary>
	static JobTests() {
		// Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for
		// http_proxy.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
		// A background thread serves one request per connection for the whole run, so it does not
		// keep the process alive.
		new Thread(() => {
			while (true) {
				using (TcpClient client = server.AcceptTcpClient()) {
					StreamReader request = new StreamReader(client.GetStream());
					requested = request.ReadLine().Split(' ')[1];
					// Skips the headers up to the blank line that ends them; the request body is
					// never read.
					while (request.ReadLine() != "") {
					}
					string body = remoteConfig ?? "";
					// Content-Length counts UTF-8 bytes, not characters, and Connection: close
					// matches the using block, which drops the client after one reply.
					client.GetStream().Write(Encoding.UTF8.GetBytes("HTTP/1.1 " + (remoteConfig == null ? "404 Not Found" : "200 OK") +
						"\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n" + body));
				}
			}
		}) { IsBackground = true }.Start();
	}

	/// <summary>
	/// xUnit builds one instance per test, so every test starts from a reset engine and the default
	/// bundle id.
	/// </summary>
	public JobTests() {
		Engine.Reset();
		Application.identifier = "com.wellazo.hearts";
		Console.SetOut(log);
	}

	public void Dispose() {
		Console.SetOut(stdout);
	}

	/// <summary>
	/// Starts the manager with the network up or down, on the default config, or, given from and to,
	/// on a config of the bundle id's own that is the default one so changed.
	/// </summary>
	AdvertisementMgr Launch(bool online = true, string from = "", string to = "", bool testMode = false) {
		// The override file is named after the bundle id, for example Resources/a.b.xml for a.b.
		string file = resources + Application.identifier + ".xml";
		if (from != "") {
			File.WriteAllText(file, File.ReadAllText(resources + "Advertisement.xml").Replace(from, to));
		}
		Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		AdvertisementMgr mgr = Scene.CreateAdvertisementMgr(testMode);
		// The file is deleted right after creation, so it only affects this launch.
		File.Delete(file);
		mgr.OnAdRewarded += delegate { events.Add("rewarded"); };
		mgr.OnAdClosed += delegate { events.Add("closed"); };
		Engine.Run(0.2f);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		return mgr;
	}

	/// <summary>
	/// What was logged since the last call.
	/// </summary>
	string Logged() {
		// Clearing the builder makes the next call return only newer output.
		string text = log.ToString();
		log.GetStringBuilder().Clear();
		return text;
	}

	[Fact]
	public void StartUpReadsTheBundleConfigFirstAndTakesTheChannelFromTheBundleId() {
		Application.identifier = "com.wellazo.hearts.huawei";
		Launch(true, "TALKINGDATA_APP_ID", "BUNDLE_APP_ID", true);
		string started = Logged();
		Assert.Contains("started BUNDLE_APP_ID on channel huawei", started);
		// In test mode Admob keeps its own test ids.
		Assert.Contains("ca-app-pub-3940256099942544/6300978111", started);
		Assert.DoesNotContain("ca-app-pub-0000000000000000/0000000001", started);

		// A second launch in the same test needs its own engine reset and bundle id, as the
		// constructor would give it.
		Engine.Reset();
		Application.identifier = "com.wellazo.hearts";
		Launch();
		started = Logged();
		Assert.Contains("started TALKINGDATA_APP_ID on channel official", started);
		Assert.Contains("ca-app-pub-0000000000000000/0000000001", started);
		// Six pieces means "'s appId =" was logged five times.
		Assert.Equal(6, started.Split("'s appId =").Length);
	}

	/// <summary>
	/// The config download fails here (404), so the default config's interval and sort stay.
	/// </summary>
	[Fact]
	public void InterstitialsShowEveryNthCallRotatingThroughTheSortAndAreReplaced() {
		// With no download the default interval stays. The first two calls return true without
		// logging, and the third shows the next network. Two rounds over five entries check that
		// the rotation wraps back to the first network and that shown ads are loaded again.
		AdvertisementMgr mgr = Launch();
		for (int round = 0; round < 2; round++) {
			foreach (string[] show in shows) {
				Logged();
				Assert.True(mgr.ShowInterstitialAd() && mgr.ShowInterstitialAd());
				Assert.Equal("", Logged());
				Assert.True(mgr.ShowInterstitialAd());
				Assert.Contains(show[0], Logged());
			}
		}
	}

	[Fact]
	public void RewardedVideosRotateThroughTheSortRaisingRewardedThenClosed() {
		AdvertisementMgr mgr = Launch();
		for (int round = 0; round < 2; round++) {
			foreach (string[] show in shows) {
				// Cleared for each show, so the Equal check sees only this show's events, in
				// order.
				events.Clear();
				Assert.True(mgr.ShowRewardedVideo());
				Assert.Contains(show[1], Logged());
				Assert.Equal(new[] { "rewarded", "closed" }, events);
			}
		}
	}

	[Fact]
	public void NothingIsReadyWhileEveryLoadHasFailedUntilTheRetryTenSecondsLater() {
		Assert.True(Launch().IsRewardedVideoReady());

		Engine.Reset();
		AdvertisementMgr mgr = Launch(false);
		// The 0.2 s from Launch plus 9.6 s makes 9.8 s, just before the retry. The later 0.3 s
		// reaches 10.1 s, just after it.
		Engine.Run(9.6f);
		// Reachability goes back to off so nothing here can load on its own. Launch had turned it
		// back on.
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.False(mgr.IsInterstitialAdReady() || mgr.IsRewardedVideoReady() || mgr.ShowRewardedVideo());
		Assert.True(mgr.ShowInterstitialAd() && mgr.ShowInterstitialAd());
		// Without a real show the countdown stays run down, so every later call tries again.
		Assert.False(mgr.ShowInterstitialAd() || mgr.ShowInterstitialAd() || mgr.ShowBannerAd());
		Assert.Empty(events);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.Run(0.3f);
		Assert.True(mgr.ShowBannerAd());
		// Single shows that exactly one banner is on screen.
		Assert.Single(BannerView.onScreen);
	}

	[Theory]
	[InlineData("Admob")]
	[InlineData("Vungle")]
	[InlineData("Chartboost")]
	[InlineData("ByteDance")]
	public void AFailedLoadIsRequestedAgainAfterTheDelay(string network) {
		// The sort becomes the single given network, so readiness depends on it alone. Its first
		// load fails because Launch starts offline.
		AdvertisementMgr mgr = Launch(false, "Admob,UnityAds,Vungle,Chartboost,ByteDance", network);
		// With the 0.2 s from Launch, this stops 0.2 s before the delay, and the next 0.3 s ends
		// 0.1 s after it.
		Engine.Run(BasicAdNetwork.RELOAD_AD_DELAY - 0.4f);
		Assert.False(mgr.IsInterstitialAdReady() || mgr.IsRewardedVideoReady());
		Engine.Run(0.3f);
		Assert.True(mgr.IsInterstitialAdReady() && mgr.IsRewardedVideoReady());
	}

	[Fact]
	public void BannerShowsTheAdmobBannerAloneAndHideTakesItOff() {
		AdvertisementMgr mgr = Launch();
		Assert.True(mgr.ShowBannerAd());
		Assert.Single(BannerView.onScreen);
		// The ad service's own banner log line must be missing, so only one network's banner was
		// put up.
		Assert.DoesNotContain("Vungle: banner BANNER-0000000 on screen", Logged());
		mgr.HideBannerAd();
		Assert.Empty(BannerView.onScreen);
	}

	[Fact]
	public void RemovedAdsSkipInterstitialsAndBannersButNotRewardedVideosUntilRestored() {
		AdvertisementMgr mgr = Launch();
		mgr.ShowBannerAd();
		mgr.SetRemoveAds(true);
		Assert.Empty(BannerView.onScreen);
		// Three calls cover one full interval, yet nothing shows. Every call still returns true.
		Assert.True(mgr.ShowInterstitialAd() && mgr.ShowInterstitialAd() && mgr.ShowInterstitialAd() && mgr.ShowBannerAd());
		Assert.Empty(BannerView.onScreen);
		Assert.DoesNotContain(shows[0][0], Logged());
		Assert.True(mgr.ShowRewardedVideo());
		Assert.Equal(new[] { "rewarded", "closed" }, events);

		mgr.SetRemoveAds(false);
		mgr.ShowBannerAd();
		Assert.Single(BannerView.onScreen);
		Assert.True(mgr.ShowInterstitialAd() && mgr.ShowInterstitialAd() && mgr.ShowInterstitialAd());
		// After restoring, the third interstitial call shows the second network in the sort.
		Assert.Contains(shows[1][0], Logged());
	}

	[Fact]
	public void ADownloadedConfigReplacesTheSortAndTheInterval() {
		// Sets a sort of one network and an interval of 1, so the first call shows that network.
		remoteConfig = "<Advertisement sort=\"Chartboost\" showInterstitialAdInterval=\"1\" />";
		AdvertisementMgr mgr = Launch();
		// Cleared right after the launch so later launches get a 404 again, since the field is
		// static.
		remoteConfig = null;
		Assert.Equal("http://game.example/appconfig/com.wellazo.hearts.xml", requested);
		mgr.ShowInterstitialAd();
		Assert.Contains(shows[3][0], Logged());
	}

	[Fact]
	public void TheStoreListsEveryHeartPackInOrderAndAClickPlaysTheButtonSound() {
		Transform panel = Scene.CreateStore();
		// One frame lets the panel fill before its children are counted.
		Engine.Frame();
		InAppPurchaser.HeartPack[] packs = InAppPurchaser.Instance.heartPacks;
		Assert.Equal(packs.Length, panel.childCount);
		for (int i = 0; i < packs.Length; i++) {
			Assert.Equal(packs[i].value.ToString(), panel.GetChild(i).Find("Value").GetComponent<Text>().text);
			Assert.Equal(packs[i].priceString, panel.GetChild(i).Find("PriceString").GetComponent<Text>().text);
		}
		// Drains the log first so the next check sees only the click's output.
		Logged();
		panel.GetChild(1).GetComponent<Button>().onClick.Invoke();
		Assert.Equal("AudioSource: playing ButtonClick" + Environment.NewLine, Logged());
	}
}
