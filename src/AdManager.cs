/*
 * Keeps one ad controller alive across scenes and sets up ads by scene name each time a scene
 * loads. A bottom smart banner is requested in Menu and torn down in Game, while an interstitial
 * is loaded in Game and torn down in Menu. The shared rewarded-video object is hooked up on each
 * load. A reward request shows a loading popup and plays the video once it loads. The reward
 * callback then asks GameSparksManager to grant diamonds and shows the backend's reason text.
 * Every ad request comes from createAdRequest, which adds a test device only in debug builds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class AdManager : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake. Later copies destroy themselves, so this always points at the
	/// surviving object.
	/// </summary>
	private static AdManager instance;

	public RewardedAdController rewardedAdController;

	// admob android ad unit ids
	public string androidBannerAdUnitId;
    public string androidInterstitialAdUnitId;
    public string androidRewardedVideoAdUnitId;
    // admob ios ad unit ids
    public string iOSBannerAdUnitId;
    public string iOSInterstitialAdUnitId;
    public string iOSRewardedVideoAdUnitId;
    // admob ad unit ids
    public string bannerAdUnitId;
	public string interstitialAdUnitId;
	public string rewardedVideoAdUnitId;

	// admob ads
	public BannerView bannerView;
    public InterstitialAd interstitial;
    public RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Cached in Start from PopupSpawner.Instance and null-checked before use in the reward
    /// callback.
    /// </summary>
    private PopupSpawner popupSpawner;
    /// <summary>
    /// Loading popup spawned by RequestRewardBasedVideo and closed by the loaded or failed
    /// callback. Those callbacks assume a request has set it first.
    /// </summary>
    private StatusPopupPanel popup;

    /// <summary>
    /// Guards the diamond grant, so repeated reward events during a pending backend call do not
    /// grant twice. It is cleared when the backend answers, with or without errors.
    /// </summary>
    private bool isRewarded = false;

    /// <summary>
    /// RewardBasedVideoAd.Instance is shared and initializeAds runs on every scene load. Without
    /// this flag, handlers would be added again on each load, and every event would run them
    /// several times.
    /// </summary>
    bool rewardBasedEventHandlersSet = false;
    
    public static AdManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// enableAds is read only in OnEnable and OnDisable, where it decides whether the scene-load
    /// hook is installed. The other three flags are read on each scene load.
    /// </summary>
    public bool enableAds = false;
    public bool enableBanner = false;
    public bool enableInterstitial = false;
    public bool enableRewardBasedVideo = false;

	/// <summary>
	/// A duplicate AdManager in a reloaded scene is destroyed, so ads are not set up twice.
	/// </summary>
	private void Awake () {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }

    private void OnEnable() {
        if (enableAds)
        {
            // start listening for scene changes as soon as this script is enabled.
            SceneManager.sceneLoaded += initializeAds;
        }
    }

    void OnDisable()
    {
        if (enableAds)
        {
            // stop listening for scene changes as soon as this script is disabled.
            SceneManager.sceneLoaded -= initializeAds;
        }
    }

    void Start () {
        // Start runs after every Awake, so PopupSpawner's instance should exist by now. If it does
        // not, popupSpawner stays null and the reward notification is skipped.
        popupSpawner = PopupSpawner.Instance;
	}
	
	void Update () {
		
	}

    #region Banner

    /// <summary>
    /// Creates a fresh BannerView on each call. initializeAds calls this on each Menu load, after the
    /// load of any other scene has destroyed the previous view.
    /// </summary>
    private void RequestBanner()
    {
        // create ad request object
        AdRequest adRequest = createAdRequest();

        // create banner view object
        bannerView = new BannerView(bannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        // handle banner event register
        bannerView.OnAdLoaded += HandleBannerLoaded;
        bannerView.OnAdFailedToLoad += HandleBannerFailedToLoad;
        bannerView.OnAdOpening += HandleBannerOpened;
        bannerView.OnAdClosed += HandleBannerClosed;
        bannerView.OnAdLeavingApplication += HandleBannerLeftApplication;

        // load the banner with request
        bannerView.LoadAd(adRequest);
    }

    #endregion

    #region Interstitial

    /// <summary>
    /// Called on each Game scene load. Each call creates a new InterstitialAd with its own
    /// handlers, and PlayInterstitial shows it once it has loaded.
    /// </summary>
    private void RequestInterstitial()
    {
        // initialize interstitial
        interstitial = new InterstitialAd(interstitialAdUnitId);

        // handle interstitial event register
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

        // create ad request object
        AdRequest adRequest = createAdRequest();

        // load interstitial with request
        interstitial.LoadAd(adRequest);
    }
    #endregion

    #region Banner callback handlers


    // handle banner loaded event
    private void HandleBannerLoaded(object sender, EventArgs args)
    {
        Debug.Log("AdManager: banner ad loaded");
    }

    // handle banner failed to load event
    private void HandleBannerFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.LogError("AdManager: banner ad failed to loaded " + args.Message);
    }

    // handle banner opened event
    private void HandleBannerOpened(object sender, EventArgs args)
    {
        Debug.Log("AdManager: banner ad opened");
    }

    // handle banner closed event
    public void HandleBannerClosed(object sender, EventArgs args)
    {
        Debug.Log("AdManager: banner ad closed");
    }

    // handle banner left application event
    public void HandleBannerLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdManager: banner ad leaving the application");
    }
    #endregion

    #region Interstitial callback handlers

    // handle interstitial loaded
    private void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        Debug.Log("AdManager: interstitial ad loaded");
    }

    // handle interstitial failed to load
    private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.LogError("AdManager: interstitial ad failed to loaded " + args.Message);
    }

    // handle interstitial opened
    private void HandleInterstitialOpened(object sender, EventArgs args)
    {
        Debug.Log("AdManager: interstitial ad opened");
    }

    // Handle interstitial left application
    private void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdManager: interstitial ad leaving the application");
    }

    // handle interstitial closed
    private void HandleInterstitialClosed(object sender, EventArgs args)
    {
        Debug.Log("AdManager: interstitial ad closed");
    }

    #endregion

    #region RewardBasedVideo callback handlers
    /// <summary>
    /// Must run before RequestRewardBasedVideo or PlayRewardBasedVideo, since both use
    /// rewardBasedVideo. initializeAds calls it on each scene load when enableRewardBasedVideo is
    /// set.
    /// </summary>
    public void InitializeRewardBasedVideo()
    {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        // Called when an ad request has successfully loaded.
        if (!rewardBasedEventHandlersSet)
        {
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            rewardBasedEventHandlersSet = true;
        }    
    }
    /// <summary>
    /// Shows a loading popup, then loads into the shared instance. Playback starts in
    /// HandleRewardBasedVideoLoaded, not here, so a caller needs only this one call.
    /// </summary>
    public void RequestRewardBasedVideo()
    {
        popup = PopupSpawner.Instance.SpawnStatusPopup("Loading your rewards...");

        // create ad request object
        AdRequest adRequest = createAdRequest();
        Debug.LogFormat("reward video ios id: {0}", rewardedVideoAdUnitId);
        rewardBasedVideo.LoadAd(adRequest, rewardedVideoAdUnitId);
    }

    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine. It waits delay seconds of scaled game
    /// time before requesting.
    /// </summary>
    IEnumerator RequestRewardBasedVideoWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        RequestRewardBasedVideo();
    }

    private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {        
        Debug.Log("AdManager: Reward video loaded");
        // Closes the loading popup first, then plays straight away, so the video starts as soon as
        // it has loaded.
        popup.Close();
        PlayRewardBasedVideo();
    }

    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.LogError("AdManager: Reward video failed to load " + args.Message);
        popup.Close();
        // Replaces the loading popup with a message. No retry is made here.
        PopupSpawner.Instance.SpawnNotificationPopup("Rewarded video currently not available. Please try again later.");
    }

    private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("AdManager: Reward video opened");
    }

    private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log("AdManager: Reward video started playing");
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        Debug.Log("AdManager: Reward video rewarded the user");
        if (!isRewarded)
        {
            isRewarded = true;

			// give rewards
			GameSparksManager.Instance.RewardDiamonds("ad", (response) => {
				if (!response.HasErrors) {
                    // refresh player data
                    GameSparksManager.Instance.getPlayerData();

                    if (popupSpawner != null) {
                        popupSpawner.SpawnNotificationPopup(response.ScriptData.GetString("reason"));
                    }
                    isRewarded = false;
				} else {
                    isRewarded = false;
				}
			});
        }
    }

    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("AdManager: Reward video closed");
    }

    private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("AdManager: Reward video leaving the application");
    }
#endregion

    // play ads
    public void PlayRewardBasedVideo() {
        // Shows only a loaded video. If nothing is loaded, the call does nothing.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
        else {
        }
    }

    public void PlayInterstitial() {
        // Needs the interstitial created on a Game scene load, and shows it only once its load has
        // finished.
        if(interstitial.IsLoaded()) {
            interstitial.Show();
        }
    }

    private void initializeAds(Scene scene, LoadSceneMode mode) {

        // Active IDs are always copied from the android fields here, whatever the platform.
        bannerAdUnitId = androidBannerAdUnitId;
        interstitialAdUnitId = androidInterstitialAdUnitId;
        rewardedVideoAdUnitId = androidRewardedVideoAdUnitId;
        
        if (enableBanner) {
            // On entering any scene but Menu, handlers are removed before Destroy, so the discarded
            // view no longer calls into this object.
            if (!scene.name.Equals("Menu") && bannerView != null)
            {
                Debug.Log("Destroy banner view");
                bannerView.OnAdLoaded -= HandleBannerLoaded;
                bannerView.OnAdFailedToLoad -= HandleBannerFailedToLoad;
                bannerView.OnAdOpening -= HandleBannerOpened;
                bannerView.OnAdClosed -= HandleBannerClosed;
                bannerView.OnAdLeavingApplication -= HandleBannerLeftApplication;

                bannerView.Destroy();
            }

            // Each Menu load requests a new banner.
            if (scene.name.Equals("Menu"))
            {
                RequestBanner();
            }
        }

        if (enableRewardBasedVideo)
        {
            InitializeRewardBasedVideo();
        }

        if (enableInterstitial)
        {
            //toggle interstitial
            if (scene.name.Equals("Game"))
            {
                RequestInterstitial();
            }

            if (scene.name.Equals("Menu") && interstitial != null)
            {
                interstitial.OnAdLoaded -= HandleInterstitialLoaded;
                interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
                interstitial.OnAdOpening -= HandleInterstitialOpened;
                interstitial.OnAdClosed -= HandleInterstitialClosed;
                interstitial.OnAdLeavingApplication -= HandleInterstitialLeftApplication;

                interstitial.Destroy();
            }

        }
        
    }

    private AdRequest createAdRequest()
    {
        AdRequest adRequest;
        string testDeviceId = "YOUR_TEST_DEVICE_ID";
        // Debug builds add the given test device ID to the request, and release builds send a
        // plain request.
        if (UnityEngine.Debug.isDebugBuild)
        {
            adRequest = new AdRequest.Builder()
            .AddTestDevice(testDeviceId)
            .Build();
        }
        else
        {
            adRequest = new AdRequest.Builder().Build();
        }

        return adRequest;
    }

}
