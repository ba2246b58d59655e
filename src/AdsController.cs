/*
 * Coordinates a list of ad providers. Once the settings object is ready, or after 30 seconds, it
 * gives each provider the settings, initializes them, and applies per-scene banner and
 * interstitial rules at startup and on every scene load. A show request picks an enabled provider
 * in three stages: a chance-weighted pass limited to providers flagged for the current even or odd
 * show count, then the first ready provider, and finally a dummy ad panel whose result comes back
 * through DummyAdClosed. Each frame it also runs the enabled providers' update delegates and shows
 * a pending banner once one is ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdsController : MonoBehaviour
{
    private delegate void OnUpdate();

    public List<AdsProvider> providers;

    private static AdsController _instance;

    public AdsSettings adsSettings;

    private bool ready;

    public Action onVideoFinished;
    public bool enableLogs;

    private bool noAds;

    public GameObject dummyads;

    public DummyAd banner;
    public DummyAd fullbanner;

    private Action<bool> dummyCallback;

    private int count;

    /// <summary>
    /// Returns the registered controller, or creates a bare GameObject carrying a new one if none
    /// exists yet; that component's Awake registers it too.
    /// </summary>
    public static AdsController Instance()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("AdsController");
            _instance = go.AddComponent<AdsController>();
        }
        return _instance;
    }

    /// <summary>
    /// Keeps the first controller as the singleton across scene loads and destroys the whole
    /// GameObject of any later copy.
    /// </summary>
    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(_instance.gameObject);
            // Only the kept instance subscribes; a duplicate destroyed above would stay subscribed.
            SceneManager.sceneLoaded += delegate (Scene scene, LoadSceneMode mode)
           {
               ApplySceneRules(scene.buildIndex);
           };
        }
    }

    // Use this for initialization
    private void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (ready == false)
            StartCoroutine(InitializeCoroutine());
    }

    /// <summary>
    /// Runs once from Start; until it finishes, ready stays false, and Update, ShowAd and IsAdReady
    /// do nothing.
    /// </summary>
    private IEnumerator InitializeCoroutine()
    {
        float timer = 30;
        // The limit counts unscaled time, so a zero time scale cannot stall it. When adsSettings
        // is null there is no wait at all.
        while (adsSettings != null && (adsSettings.ready == false && timer > 0f))
        {
            timer -= Time.unscaledDeltaTime;
            yield return null;
        }
        // Every provider gets the settings before any Init runs, because a provider's Init reads
        // its settings.
        for (int i = 0; i < providers.Count; i++)
        {
            providers[i].SetSettings(adsSettings);
        }
        for (int i = 0; i < providers.Count; i++)
        {
            providers[i].Init();
        }
        ApplySceneRules(SceneManager.GetActiveScene().buildIndex);
        ready = true;
    }


    // Update is called once per frame
    private void Update()
    {
        if (ready == false) return;

        // The pending banner request stays set until some enabled provider reports a banner ready;
        // then it is cleared and shown once.
        if (shouldShowBanner && IsAdReady(AdsProvider.AdType.banner))
        {
            shouldShowBanner = false;
            ShowAd(AdsProvider.AdType.banner);
        }
        for (int i = 0; i < providers.Count; i++)
        {
            if (providers[i].enabled == false)
                continue;
            if (providers[i].update != null)
            {
                providers[i].update();
            }
        }
    }

    public void NoAds()
    {
        noAds = true;
        HideBanner();
    }

    public bool IsReady()
    {
        return ready;
    }

    public bool IsNoAds()
    {
        return noAds;
    }

    public void ShowAd(AdsProvider.AdType type, Action<bool> onFinish = null)
    {
        // Under no-ads, every type except unskippable video reports success at once without
        // showing anything, so unskippable video stays available.
        if (noAds == true && type != AdsProvider.AdType.unskipablevideo)
        {
            if (onFinish != null) onFinish(true);
            return;
        }
        Logger.Instance().Log("Show ad " + type + " " + ready);

        // In this case onFinish is not called at all.
        if (!ready)
            return;

        if (enableLogs)
            Logger.Instance().Log("ShowAd " + type + "  " + (onFinish == null));

        // Parity of the success count decides which pass runs. With count 0, only providers with
        // onEven take part. For each one, Random.Range(0, 100) below chance, for example 30, must
        // pass before readiness is checked; the first match shows the ad and count becomes 1, so
        // the next call uses onOdd. A failed call leaves count unchanged.
        if (count % 2 == 0)
        {
            for (int i = 0; i < providers.Count; i++)
            {
                if (providers[i].enabled == false)
                    continue;
                if (providers[i].onEven == false)
                    continue;
                if (UnityEngine.Random.Range(0f, 100f) < providers[i].chance)
                    if (providers[i].IsAdReady(type))
                    {
                        if (enableLogs) { Logger.Instance().Log("Show " + providers[i].provider); }
                        providers[i].ShowAd(type, onFinish);
                        count++;
                        return;
                    }
            }
        }
        else
        {
            for (int i = 0; i < providers.Count; i++)
            {
                if (providers[i].enabled == false)
                    continue;
                if (providers[i].onOdd == false)
                    continue;
                if (UnityEngine.Random.Range(0f, 100f) < providers[i].chance)
                    if (providers[i].IsAdReady(type))
                    {
                        if (enableLogs) { Logger.Instance().Log("Show " + providers[i].provider); }
                        providers[i].ShowAd(type, onFinish);
                        count++;
                        return;
                    }
            }
        }

        // The fallback ignores chance and the parity flags and takes the first ready enabled
        // provider in list order.
        for (int i = 0; i < providers.Count; i++)
        {
            if (providers[i].enabled == false)
                continue;
            if (providers[i].IsAdReady(type))
            {
                if (enableLogs) { Logger.Instance().Log("Show " + providers[i].provider); }
                providers[i].ShowAd(type, onFinish);
                count++;
                return;
            }
        }
        if (enableLogs)
            Logger.Instance().Log("Failed " + IsAdReady(type));
        // No provider could serve it: the dummy panel stands in, and its close reaches onFinish.
        dummyCallback = onFinish;
        dummyads.SetActive(true);
        (type == AdsProvider.AdType.banner ? banner : fullbanner).Show(type == AdsProvider.AdType.unskipablevideo ? 5f : 0f);
    }


    /// <summary>
    /// True as soon as any enabled provider has this type loaded; always false before
    /// initialization.
    /// </summary>
    public bool IsAdReady(AdsProvider.AdType type)
    {
        if (!ready) return false;
        for (int i = 0; i < providers.Count; i++)
        {
            if (providers[i].enabled == false)
                continue;
            if (providers[i].IsAdReady(type))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Checks disabled providers as well.
    /// </summary>
    public bool IsBannerShowing()
    {
        for (int i = 0; i < providers.Count; i++)
        {
            if (providers[i].IsBannerShowing())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Also clears the pending banner request so that Update will not show it later.
    /// </summary>
    public void HideBanner()
    {
        for (int i = 0; i < providers.Count; i++)
        {
            providers[i].HideBanner();
        }
        shouldShowBanner = false;
    }

    private void ApplySceneRules(int level)
    {
        // No settings asset (which InitializeCoroutine allows) means no scene rules.
        if (adsSettings == null) return;
        if (enableLogs)
            Logger.Instance().Log("Level was loaded " + adsSettings.ShouldShowTopBanner(level) + " " + adsSettings.ShouldShowInterstitial(level));
        // A scene whose build index lies past the settings lists gets a banner, since
        // ShouldShowTopBanner defaults to true there.
        if (adsSettings.ShouldShowTopBanner(level))
            ShowTopBanner();
        else
            HideBanner();

        if (adsSettings.ShouldShowInterstitial(level))
            TryToShowLargeBanner(true);
    }

    public void TryToShowLargeBanner(bool useOwnAds = true)
    {
        // A roll below 0.3 favours an interstitial. For example, 0.2 shows an interstitial if one
        // is ready, while 0.7 tries a skippable video first and then an interstitial. If none is
        // ready, nothing is shown.
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (enableLogs) Logger.Instance().Log("Rnd " + roll);
        if (roll < 0.3f && IsAdReady(AdsProvider.AdType.interstitial))
        {
            ShowAd(AdsProvider.AdType.interstitial);
            return;
        }
        if (IsAdReady(AdsProvider.AdType.skipablevideo))
        {
            ShowAd(AdsProvider.AdType.skipablevideo);
            return;
        }

        if (IsAdReady(AdsProvider.AdType.interstitial))
        {
            ShowAd(AdsProvider.AdType.interstitial);
            return;
        }

    }

    public void TryToShowVideoBanner()
    {
        // The readiness check keeps this from reaching the dummy fallback. onVideoFinished fires
        // only when the callback reports completion.
        if (IsAdReady(AdsProvider.AdType.unskipablevideo))
        {
            ShowAd(AdsProvider.AdType.unskipablevideo, delegate (bool completed)
            {
                Debug.Log("VideoFinished " + completed);
                if (completed && onVideoFinished != null) onVideoFinished.Invoke();
            });
        }
    }

    public void TryToShowVideoBannerSkippable(bool useOwnAds = true)
    {
        if (IsAdReady(AdsProvider.AdType.skipablevideo))
        {
            ShowAd(AdsProvider.AdType.skipablevideo);
        }
    }


    /// <summary>
    /// Pending banner request, set by ShowTopBanner and consumed by Update.
    /// </summary>
    bool shouldShowBanner;

    public void ShowTopBanner()
    {
        shouldShowBanner = true;
    }

    /// <summary>
    /// Passes a dummy ad's result to the onFinish saved by the most recent fallback in ShowAd.
    /// </summary>
    public void DummyAdClosed(bool completed)
    {
        if (dummyCallback != null) dummyCallback(completed);
    }




}
