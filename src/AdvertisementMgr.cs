/*
 * Picks among several ad network adapters and gives game code one entry point for banners,
 * interstitials and rewarded videos. Awake reads an XML config from Resources and builds and
 * initializes each network named in the root's sort attribute for the Android platform. It then
 * starts TalkingData analytics, and Start fetches a remote config that may replace the network
 * order and the interstitial interval. Show calls walk the sort order round-robin through one
 * shared index, and interstitials are also throttled by a per-call countdown. Adapters call back
 * through Instance to schedule delayed retries and to raise the rewarded and closed events.
 */
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class AdvertisementMgr : MonoBehaviour {
	public delegate void Task();

	/// <summary>
	/// Set by the first Awake or found lazily by Instance; AdmobMethods reaches the manager through
	/// it.
	/// </summary>
	private static AdvertisementMgr instance = null;
	#region Add Network's class
	private AdmobMethods admobMethod;
	private UnityAdsMethods unityAdsMethod;
	private VungleMethods vungleMethod;
    private ChartboostMethods chartboostMethod;
	private ByteDanceMethod byteDanceMethod;
    #endregion

    // Ad network's sort
    private int adNetworkIndex = 0;

	private float checkBannerAdInterval;
	public bool enableAd = true;
	/// <summary>
	/// Network names in configured order, split from sort; GetAdNetwork maps each entry to an
	/// adapter.
	/// </summary>
	private string[] adNetworkSort;
	/// <summary>
	/// Counts ShowInterstitialAd calls between shown interstitials, not seconds; the duration field
	/// below counts down from it.
	/// </summary>
	private float showInterstitialAdInterval = 60.0f;
    private float showInterstitialAdDuration = 60.0f;

    public bool TestMode = false;
    /// <summary>
    /// The raw sort string; the readiness checks search it directly rather than the split array.
    /// </summary>
    private string sort = string.Empty;

    TDGAAccount TDAccount = null;

	/// <summary>
	/// Falls back to searching the scene when Awake has not yet run on this object.
	/// </summary>
	public static AdvertisementMgr Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<AdvertisementMgr>();
			}
		
			return instance;
		}
	} 

	void Awake() {
		// Singleton
		if( instance ) {
			return;
		}
		instance = this;

        // init ad network
		try {
			string platform = "Android";
			
			// A resource named after the application identifier takes priority over the shared
			// Advertisement file; an empty one counts as missing.
			TextAsset textAsset = (TextAsset)Resources.Load(Application.identifier, typeof(TextAsset));
			if (textAsset == null || textAsset.text.Length == 0) {
				textAsset = (TextAsset)Resources.Load("Advertisement", typeof(TextAsset));
			}  
            XmlDocument xmldoc = new XmlDocument();
            // Stops the parser from resolving external resources while loading the config.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(textAsset.text);
            XmlElement xmlelement = xmldoc.DocumentElement;
            sort = xmlelement.Attributes["sort"].Value;
            SetAdNetworkSort(sort);
            showInterstitialAdInterval = (float)Convert.ToDouble(xmlelement.Attributes["showInterstitialAdInterval"].Value);
            // Starting the countdown at the full interval means no interstitial is tried until
            // that many ShowInterstitialAd calls have passed.
            showInterstitialAdDuration = showInterstitialAdInterval;
            string talkingDataAppId = xmlelement.Attributes["talkingDataAppId"].Value;
            foreach (XmlNode networkNode in xmlelement.ChildNodes)
            {
                string networkName = networkNode.Name;

                // Substring match on the raw sort string, so a network node is set up only if its
                // name appears in the order.
                if (sort.Contains(networkName))
                {
                    foreach (XmlNode platformNode in networkNode.ChildNodes)
                    {
                        // Only the Android child is read, and the break stops at the first
                        // matching platform node.
                        if (platformNode.Name == platform)
                        {
                            if (networkName == "Admob")
                            {
                                admobMethod = new AdmobMethods();
                                admobMethod.appId = platformNode.Attributes["appId"].Value;
                                // In test mode Admob keeps the ad unit ids from its field
                                // initializers, while UnityAds is told through SetTestMode.
                                if(TestMode == false)
                                {
                                    admobMethod.bannerId = platformNode.Attributes["bannerId"].Value;
                                    admobMethod.interstitialId = platformNode.Attributes["interstitialId"].Value;
                                    admobMethod.rewardedVideoId = platformNode.Attributes["rewardedVideoId"].Value;
                                }

                                admobMethod.InitNetwork();
                            } else if (networkName == "UnityAds")
                            {
                                unityAdsMethod = new UnityAdsMethods();
                                unityAdsMethod.appId = platformNode.Attributes["appId"].Value;
                                unityAdsMethod.SetTestMode(TestMode);
                                unityAdsMethod.InitNetwork();
                            } else if (networkName == "Vungle")
                            {
                                vungleMethod = new VungleMethods();
                                vungleMethod.appId = platformNode.Attributes["appId"].Value;
                                vungleMethod.bannerId = platformNode.Attributes["bannerId"].Value;
                                vungleMethod.interstitialId = platformNode.Attributes["interstitialId"].Value;
                                vungleMethod.rewardedVideoId = platformNode.Attributes["rewardedVideoId"].Value;
                                vungleMethod.InitNetwork();
                            } else if (networkName == "Chartboost")
                            {
                                chartboostMethod = new ChartboostMethods();
                                chartboostMethod.appId = platformNode.Attributes["appId"].Value;
                                chartboostMethod.appSignature = platformNode.Attributes["appSignature"].Value;
                                chartboostMethod.InitNetwork();
                            } else if (networkName == "ByteDance")
                            {
                                byteDanceMethod = new ByteDanceMethod();
                                byteDanceMethod.appId = platformNode.Attributes["appId"].Value;
                                byteDanceMethod.bannerId = platformNode.Attributes["bannerId"].Value;
                                byteDanceMethod.interstitialId = platformNode.Attributes["interstitialId"].Value;
                                byteDanceMethod.rewardedVideoId = platformNode.Attributes["rewardedVideoId"].Value;
                                byteDanceMethod.InitNetwork();
                            }

                            break;
                        }
                    }
                }
            }

            string bundleIdentifier = Application.identifier;
            string[] result = bundleIdentifier.Split(new char[] { '.' });
            string orgSource = "official";
            // Example: an identifier with four parts such as a.b.c.d gives the source d; three or
            // fewer parts keep official.
            if (result.Length > 3)
            {
                orgSource = result[result.Length - 1];
            }
            TalkingDataGA.OnStart(talkingDataAppId, orgSource);

            TDAccount = TDGAAccount.SetAccount(TalkingDataGA.GetDeviceId());

            // Releases the config text once all of its attributes have been read.
            Resources.UnloadAsset(textAsset);
        } catch (XmlException xe) {
			Debug.Log(xe.Message);
		}

		if (Instance)
		{
			DontDestroyOnLoad(this.gameObject);
		}
	}

	void Start () {
		StartCoroutine(LoadGameConfig());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Refreshes only the order and the interstitial interval, and resets the countdown. Adapters
	/// are not rebuilt, so a name that was absent from the local config resolves to null in
	/// GetAdNetwork.
	/// </summary>
	public IEnumerator LoadGameConfig() {
		string url = string.Format("http://game.example/appconfig/{0}.xml", Application.identifier);
		using WWW www = new WWW(url);
		yield return www;

		// On any download error the local config stays in effect.
		if (www.error == null)
        {
            Debug.Log(www.text);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
			xmldoc.LoadXml (www.text);
            XmlElement xmlelement = xmldoc.DocumentElement;
            sort = xmlelement.Attributes["sort"].Value;
            SetAdNetworkSort(sort);
            showInterstitialAdInterval = (float)Convert.ToDouble(xmlelement.Attributes["showInterstitialAdInterval"].Value);
            showInterstitialAdDuration = showInterstitialAdInterval;
        }
    }

	/// <summary>
	/// Entries are compared exactly in GetAdNetwork, so spaces around commas make an entry match no
	/// network.
	/// </summary>
	public void SetAdNetworkSort(string sort) {
		adNetworkSort	= sort.Split(new Char[] {','});
	}

	/// <summary>
	/// Returns null for an unknown name or for a network that Awake did not create; callers skip
	/// null.
	/// </summary>
	private BasicAdNetwork GetAdNetwork(int adNetworkIndex) {
		string adNetworkName = adNetworkSort [adNetworkIndex];
		
		if(adNetworkName == "Admob") 
		{
			return admobMethod;
		} 
		else if (adNetworkName == "UnityAds")
		{
			return unityAdsMethod;
		} 
		else if (adNetworkName == "Vungle") 
		{
			return vungleMethod;
		}
        else if (adNetworkName == "Chartboost")
        {
            return chartboostMethod;
        }
		else if(adNetworkName == "ByteDance")
		{
			return byteDanceMethod;
		}

		return null;
	}


	/// <summary>
	/// Checks networks in a fixed order, not the sort order, and reports true as soon as any has an
	/// interstitial loaded.
	/// </summary>
	public bool IsInterstitialAdReady() 
	{
		if(sort.IndexOf("Admob") >= 0 && admobMethod.IsInterstitialAdReady()) {
			return true;
		} 
		if (sort.IndexOf("UnityAds") >= 0 && unityAdsMethod.IsInterstitialAdReady()) {
			return true;
		} 
		if (sort.IndexOf("Vungle") >= 0 && vungleMethod.IsInterstitialAdReady()) {
			return true;
		} 
        if(sort.IndexOf("Chartboost") >= 0 && chartboostMethod.IsInterstitialAdReady()) {
            return true;
        }
		if(sort.IndexOf("ByteDance") >= 0 && byteDanceMethod.IsInterstitialAdReady()) {
			return true;
		}

		return false;
	}

	public bool IsRewardedVideoReady() 
	{
		if(sort.IndexOf("Admob") >= 0 && admobMethod.IsRewardedVideoReady()) {
			return true;
		} 
		if (sort.IndexOf("UnityAds") >= 0 && unityAdsMethod.IsRewardedVideoReady()) {
			return true;
		} 
		if (sort.IndexOf("Vungle") >= 0 && vungleMethod.IsRewardedVideoReady()) {
			return true;
		} 
		if (sort.IndexOf("Chartboost") >= 0 && chartboostMethod.IsRewardedVideoReady()) {
			return true;
		}
		if(sort.IndexOf("ByteDance") >= 0 && byteDanceMethod.IsRewardedVideoReady()) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns true without showing when ads are removed, and while the countdown is still
	/// positive. Example with interval 3: the first two calls leave the count at 2 and 1; the third
	/// brings it to 0 and tries the networks. A failed try leaves the count at or below zero, so
	/// the next call tries again.
	/// </summary>
	public bool ShowInterstitialAd() 
	{
		if (adNetworkSort.Length == 0 || IsAdsRemoved())
			return true;

        showInterstitialAdDuration--;
        if (showInterstitialAdDuration > 0)
            return true;

        // Tries each listed network at most once, starting from the shared index and moving it
        // past every network tried. Example with sort Admob,UnityAds and index 1: UnityAds is
        // tried, then index 2 wraps to 0 for Admob, leaving the index at 1.
        for (int i = adNetworkSort.Length; i > 0; i--)
        {
            adNetworkIndex = adNetworkIndex % adNetworkSort.Length;
            BasicAdNetwork adNetwork = GetAdNetwork(adNetworkIndex);
            adNetworkIndex++;
            if (adNetwork != null && adNetwork.ShowInterstitialAd())
            {
                // The countdown restarts only after a network has actually shown an ad.
                showInterstitialAdDuration = showInterstitialAdInterval;
                return true;
            }
        }

        return false;
	}

	/// <summary>
	/// Shares the round-robin index with interstitials, so a rewarded show moves where the next
	/// interstitial search begins.
	/// </summary>
	public bool ShowRewardedVideo() 
	{
		if (adNetworkSort.Length == 0)
			return false;

        for (int i = adNetworkSort.Length; i > 0; i--)
        {
            adNetworkIndex = adNetworkIndex % adNetworkSort.Length;
            BasicAdNetwork adNetwork = GetAdNetwork(adNetworkIndex);
            adNetworkIndex++;
            if (adNetwork != null && adNetwork.ShowRewardedVideo())
            {
                return true;
            }
        }
        
        Debug.Log ("RewardedVideo Ad is not available now, please wait..");
		return false;
	}

	/// <summary>
	/// Hides every banner first, then shows the first banner that succeeds, in a fixed network
	/// order.
	/// </summary>
	public bool ShowBannerAd() 
	{
		if (adNetworkSort.Length == 0 || IsAdsRemoved())
			return true;

		HideBannerAd ();

		if (admobMethod.ShowBannerAd()) {
			return true;
		}

		if (unityAdsMethod.ShowBannerAd()) {
			return true;
		}

		if (vungleMethod.ShowBannerAd()) {
			return true;
		}

		if (chartboostMethod.ShowBannerAd()) {
			return true;
		}
        
		return false;
	}
		
	public void HideBannerAd() {
		admobMethod.HideBannerAd ();
		unityAdsMethod.HideBannerAd ();
		vungleMethod.HideBannerAd ();
		chartboostMethod.HideBannerAd ();
	}

	void OnDestroy() {
	}

	void OnApplicationQuit()
	{
	}

	#region FUNCTIONS

	/// <summary>
	/// Raised through HandleRewardBasedVideoRewarded, which AdmobMethods calls when a video's
	/// reward is earned.
	/// </summary>
	public event EventHandler<System.EventArgs> OnAdRewarded;
	/// <summary>
	/// Raised when a rewarded video closes, before AdmobMethods starts loading the next one.
	/// </summary>
	public event EventHandler<System.EventArgs> OnAdClosed;

	public void HandleRewardBasedVideoRewarded() {
		if (OnAdRewarded != null) {
			OnAdRewarded(this, new System.EventArgs());
		}
	}

	public void HandleRewardBasedVideoClosed() {
		if (OnAdClosed != null) {
			OnAdClosed(this, new System.EventArgs());
		}
	}

	/// <summary>
	/// Lets adapters that are not MonoBehaviours delay work: the task runs on this object's
	/// coroutine after delay seconds, so it is dropped if this object is destroyed first.
	/// </summary>
	public void Schedule(float delay, Task task) {
		StartCoroutine(DoTask(task, delay));
	}

	IEnumerator DoTask(Task task, float delay) {
		yield return new WaitForSeconds(delay);
		task();
	}

	/// <summary>
	/// Stores the value, which IsAdsRemoved reads back.
	/// </summary>
	public void SetRemoveAds(bool value) {
		// Stored as 1 or 0 under the RemoveAds key, so the choice persists between sessions;
		// turning ads off also hides any banner on screen.
		PlayerPrefs.SetInt("RemoveAds", value ? 1 : 0);
		if (value) {
			HideBannerAd();
		}
	}

	/// <summary>
	/// A missing key reads as 0, so ads count as not removed until SetRemoveAds(true) has been
	/// called.
	/// </summary>
	public bool IsAdsRemoved() {
		return PlayerPrefs.GetInt("RemoveAds") == 1;
	}
	#endregion
}
