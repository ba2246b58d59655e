// Stand-in for the mobile ad SDK's interstitial ad (namespace GoogleMobileAds.Api).
// Written from its callers in src/ only. A load succeeds at once for any non-empty unit id and
// raises OnAdLoaded; Show of a loaded ad raises OnAdOpening then OnAdClosed (the user closes it
// straight away) and uses the ad up, as an interstitial can be shown once. Every step is printed.
using System;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        private bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
            {
                Console.WriteLine("[ads] interstitial load ignored, ad destroyed " + MobileAds.Describe(adUnitId));
                return;
            }
            if (string.IsNullOrEmpty(adUnitId))
            {
                loaded = false;
                Console.WriteLine("[ads] interstitial failed to load: no ad unit id");
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs("no ad unit id"));
                return;
            }
            loaded = true;
            Console.WriteLine("[ads] interstitial loaded " + adUnitId + (request != null ? request.DescribeExtras() : string.Empty));
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded && !destroyed;
        }

        public void Show()
        {
            if (!IsLoaded())
            {
                Console.WriteLine("[ads] interstitial show ignored, not loaded " + MobileAds.Describe(adUnitId));
                return;
            }
            loaded = false;
            Console.WriteLine("[ads] interstitial opening " + adUnitId);
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            Console.WriteLine("[ads] interstitial closed " + adUnitId);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            if (destroyed) return;
            destroyed = true;
            loaded = false;
            Console.WriteLine("[ads] interstitial destroyed " + MobileAds.Describe(adUnitId));
        }
    }
}
