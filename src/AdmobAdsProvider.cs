using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Google Mobile Ads provider for banner, interstitial and rewarded video. Interstitial and
/// skipablevideo both use the one interstitial unit; unskipablevideo uses the rewarded video.
/// </summary>
public class AdmobAdsProvider : AdsProvider
{
    public string rating = "G";
    public string appId;
    /// <summary>
    /// Inspector defaults; Init replaces each ID with the downloaded setting when that key is
    /// present.
    /// </summary>
    public string bannerId = "ca-app-pub-3940256099942544/6300978111";
    public string interstitialId = "ca-app-pub-3940256099942544/1033173712";
    public string rewardedVideoId = "ca-app-pub-3940256099942544/5224354917";
    public bool useBanner = true;

    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Set while a full-screen ad is on screen; IsAdReady reports false for every type and ShowAd
    /// ignores full-screen requests until a close or reward handler clears it.
    /// </summary>
    private bool showing;
    private bool bannerLoaded;

    private bool requestBanner;
    private bool requestInterstitial;
    private bool requestRewardedVideo;

    /// <summary>
    /// Seconds left before a failed load is retried. Each failure handler resets it to 2, so
    /// retries repeat every two seconds for as long as loads keep failing.
    /// </summary>
    private float requestBannerTimer = 2.0f;
    private float requestInterstitialTimer = 2.0f;
    private float requestRewardedVideoTimer = 2.0f;

    private bool shouldShowBanner;
    [SerializeField]
    private bool bannerAtTop;
    [SerializeField]
    private bool smartBanner;

    /// <summary>
    /// Held true from the start of a full-screen show until a close or reward callback, so a second
    /// show waits in its coroutine instead of overlapping.
    /// </summary>
    private bool waitingForAdEnd;

    private bool result;
    // Use this for initialization
    override public void Init()
    {
        if (adsSettings != null)
        {
            bannerId = adsSettings.GetValue("ADMOBBANNERID", bannerId);
            interstitialId = adsSettings.GetValue("ADMOBINTERSTITIALID", interstitialId);
            rewardedVideoId = adsSettings.GetValue("ADMOBREWARDEDVIDEOID", rewardedVideoId);
            bannerAtTop = adsSettings.GetValue("BANNERATTOP", bannerAtTop);
            smartBanner = adsSettings.GetValue("SMARTBANNER", smartBanner);
            // The chance key is this GameObject's name plus CHANCE, so renaming the object changes
            // which setting it reads.
            chance = adsSettings.GetValue(name + "CHANCE", chance);
        }
        // The SDK is initialised before any request is made; all three requests follow straight
        // after.
        MobileAds.Initialize(appId);

        if (useBanner)
        {
            RequestBanner();
        }
        RequestInterstitial();
        RequestRewardBasedVideo();

        // Registered with the base update delegate, which AdsController calls every frame only
        // while this provider is enabled, so retry timers pause while it is disabled. Not named
        // Update, which the engine would call a second time each frame.
        update += UpdateTimers;
        inited = true;
    }

    public override bool IsBannerShowing()
    {
        return shouldShowBanner;
    }

    public override void HideBanner()
    {
        shouldShowBanner = false;
        if (bannerView != null)
            bannerView.Hide();
    }
    #region Create ad requests.
    private AdRequest CreateAdRequest()
    {
        if (string.IsNullOrEmpty(rating))
            return new AdRequest.Builder().Build();
        else
            return new AdRequest.Builder().AddExtra("max_ad_content_rating", rating).Build();
    }
    #endregion

    private void RequestBanner()
    {
        requestBanner = false;
        if (bannerView == null)
        {
            AdPosition position = AdPosition.Bottom;
            if (bannerAtTop) position = AdPosition.Top;

            AdSize adSize = AdSize.Banner;

            if (smartBanner) adSize = AdSize.SmartBanner;
            // The view is built once and reused; size and position are read only then, so later
            // setting changes need a new view.
            bannerView = new BannerView(bannerId, adSize, position);

            bannerView.OnAdLoaded += this.HandleAdLoaded;

            bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;

            bannerView.OnAdOpening += this.HandleAdOpened;

            bannerView.OnAdClosed += this.HandleAdClosed;

            bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

        }
        // Create an ad request.
        AdRequest request = CreateAdRequest();

        // Load the banner with the request.
        bannerView.LoadAd(request);

        // A freshly loaded banner would otherwise appear while no banner was asked for.
        if (shouldShowBanner == false)
            bannerView.Hide();
    }


    private void RequestInterstitial()
    {
        requestInterstitial = false;
        // An interstitial can be shown only once, so every request throws away the old object and
        // builds a new one with new handlers.
        if (interstitial != null)
            interstitial.Destroy();
        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(interstitialId);

        // Register for ad events.
        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;

        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;

        interstitial.OnAdOpening += this.HandleInterstitialOpened;

        interstitial.OnAdClosed += this.HandleInterstitialClosed;

        interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

        // Create an ad request.
        AdRequest request = CreateAdRequest();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }


    private void RequestRewardBasedVideo()
    {
        requestRewardedVideo = false;
        if (rewardBasedVideo == null)
        {
            // Get singleton reward based video ad reference.
            rewardBasedVideo = RewardBasedVideoAd.Instance;

            // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
            rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
        }

        // Create an ad request.
        AdRequest request = CreateAdRequest();
        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(request, rewardedVideoId);
    }

    override public void ShowAd(AdType type, Action<bool> onFinish = null)
    {
        // Lazy init lets a direct call work before AdsController has run Init.
        if (inited == false)
        {
            Init();
            if (inited == false) return;
        }
        if (type == AdsProvider.AdType.banner)
        {
            shouldShowBanner = true;
            if (bannerView != null)
            {
                bannerView.Show();
            }
        }
        else
        {
            // A full-screen ad already on screen makes this call return without invoking onFinish.
            if (showing) return;
            StartCoroutine(ShowAdCoroutine(type, onFinish));
        }


    }

    private IEnumerator ShowAdCoroutine(AdType type, Action<bool> onFinish = null)
    {
        while (waitingForAdEnd)
        {
            yield return null;
        }
        // Only a show sets the flag, so a type with no loaded ad reports false at once.
        result = false;

        if (type == AdsProvider.AdType.interstitial || type == AdsProvider.AdType.skipablevideo)
        {
            if (interstitial.IsLoaded())
            {
                showing = true;
                waitingForAdEnd = true;
                interstitial.Show();
            }
        }
        if (type == AdsProvider.AdType.unskipablevideo)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                showing = true;
                waitingForAdEnd = true;
                rewardBasedVideo.Show();
            }
        }

        while (waitingForAdEnd)
        {
            yield return null;
        }
        // result is true after an interstitial closes or a video rewards; a video closed without
        // reward leaves it false.
        if (onFinish != null) onFinish(result);
    }

    override public void HideAd(AdType type)
    {
        if (type == AdsProvider.AdType.banner)
        {
            shouldShowBanner = false;
            if (bannerView != null)
                bannerView.Hide();

        }
    }

    override public bool IsAdReady(AdType type)
    {
        // No banner or full-screen ad counts as ready while a full-screen ad is up.
        if (showing) return false;
        if (type == AdsProvider.AdType.banner)
        {
            return bannerLoaded;
        }
        if (type == AdsProvider.AdType.interstitial)
        {
            return interstitial.IsLoaded();
        }

        if (type == AdsProvider.AdType.skipablevideo)
        {
            return interstitial.IsLoaded();
        }
        if (type == AdsProvider.AdType.unskipablevideo)
        {
            return rewardBasedVideo.IsLoaded();
        }
        return false;
    }

    private void UpdateTimers()
    {
        if (requestBanner)
        {
            requestBannerTimer -= Time.deltaTime;
            if (requestBannerTimer <= 0f)
                RequestBanner();
        }
        if (requestInterstitial)
        {
            requestInterstitialTimer -= Time.deltaTime;
            if (requestInterstitialTimer <= 0f)
                RequestInterstitial();
        }
        if (requestRewardedVideo)
        {
            requestRewardedVideoTimer -= Time.deltaTime;
            if (requestRewardedVideoTimer <= 0f)
                RequestRewardBasedVideo();
        }
    }

    void OnDestroy()
    {
    }


    #region BannerCallbacks

    //Called when an ad request has successfully loaded.
    private void HandleAdLoaded(object sender, EventArgs args)
    {
        // Load success only marks the banner ready; visibility still follows shouldShowBanner.
        bannerLoaded = true;
        if (shouldShowBanner == true)
        {
            if (bannerView != null) bannerView.Show();
        }
        else
        {
            if (bannerView != null)
                bannerView.Hide();
        }
    }

    //Called when an ad request failed to load.
    private void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        requestBanner = true;
        requestBannerTimer = 2.0f;
        bannerLoaded = false;
    }

    //Called when an ad is clicked.
    private void HandleAdOpened(object sender, EventArgs args)
    {
    }

    //Called when the user returned from the app after an ad click.
    private void HandleAdClosed(object sender, EventArgs args)
    {
        // A banner closed after a click counts as not loaded, so IsAdReady for banner returns
        // false until the next successful load.
        bannerLoaded = false;
    }

    //Called when the ad click caused the user to leave the application.
    private void HandleAdLeftApplication(object sender, EventArgs args)
    {
    }

    #endregion

    #region InterstitialCallbacks
    //Called when an ad request has successfully loaded.
    private void HandleInterstitialLoaded(object sender, EventArgs args)
    {
    }

    //Called when an ad request failed to load.
    private void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        requestInterstitial = true;
        requestInterstitialTimer = 2.0f;
    }

    //Called when an ad is shown.
    private void HandleInterstitialOpened(object sender, EventArgs args)
    {
    }

    //Called when the ad is closed.
    private void HandleInterstitialClosed(object sender, EventArgs args)
    {
        showing = false;
        // A new interstitial is requested about two seconds later through the Update timer, whose
        // value still reads zero or less from the last countdown.
        requestInterstitial = true;
        waitingForAdEnd = false;
        result = true;
    }

    //Called when the ad click caused the user to leave the application.
    private void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
    }
    #endregion

    #region RewardBasedVideo callback handlers

    //Called when an ad request has successfully loaded.
    private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    //Called when an ad request failed to load.
    private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        requestRewardedVideo = true;
        requestRewardedVideoTimer = 2.0f;
    }

    //Called when an ad is shown.
    private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    //Called when the ad starts to play.
    private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    //Called when the user should be rewarded for watching a video.
    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The reward sets result to true before the close event, so the finishing callback reports
        // success even though close arrives later.
        showing = false;
        string type = args.Type;
        double amount = args.Amount;
        waitingForAdEnd = false;
        result = true;
    }

    //Called when the ad is closed.
    private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        showing = false;
        requestRewardedVideo = true;
        waitingForAdEnd = false;
        // OR with false leaves result as the reward set it, so a rewarded close still reports
        // true.
        result |= false;
    }

    //Called when the ad click caused the user to leave the application.
    private void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }

    #endregion
}
