/*
 * Base for ad network providers. By default it reports nothing ready or showing, and subclasses
 * override Init, ShowAd, IsAdReady and the banner methods. AdsController reads chance, onOdd and
 * onEven to choose a provider and calls update each frame while it is enabled.
 */
using System;
using UnityEngine;

public class AdsProvider : MonoBehaviour
{
    public string provider;

    public enum AdType { banner, interstitial, skipablevideo, unskipablevideo };

    public Action onBannerLoaded;
    public Action update;

    public float chance;

    public bool onOdd;
    public bool onEven;

    protected bool inited;

    protected AdsSettings adsSettings;

    public void SetSettings(AdsSettings settings)
    {
        this.adsSettings = settings;
    }

    public virtual void Init()
    {
        inited = true;
    }

    public virtual void ShowAd(AdType type, Action<bool> onFinish = null)
    {
        // Initializes on first use; if Init leaves inited false, the show is abandoned.
        if (inited == false) { Init(); if (inited == false) return; }
    }

    public virtual void HideAd(AdType type)
    {
    }

    public virtual bool IsAdReady(AdType type)
    {
        return false;
    }

    virtual public bool IsBannerShowing()
    {
        return false;
    }

    public virtual void HideBanner()
    {
    }


}
