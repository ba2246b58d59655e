// Stand-in for the mobile ad SDK's banner view (namespace GoogleMobileAds.Api).
// Written from its callers in src/ only. A load succeeds at once for any non-empty unit id and
// raises OnAdLoaded; a loaded banner is visible until hidden. Every step is printed.
using System;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        private readonly string adUnitId;
        private readonly AdSize size;
        private readonly AdPosition position;
        private bool loaded;
        private bool visible;
        private bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.size = adSize ?? AdSize.Banner;
            this.position = position;
            Console.WriteLine("[ads] banner created " + MobileAds.Describe(adUnitId) + " " + size + " at " + position);
        }

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
            {
                Console.WriteLine("[ads] banner load ignored, view destroyed " + MobileAds.Describe(adUnitId));
                return;
            }
            if (string.IsNullOrEmpty(adUnitId))
            {
                loaded = false;
                Console.WriteLine("[ads] banner failed to load: no ad unit id");
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs("no ad unit id"));
                return;
            }
            loaded = true;
            visible = true;
            Console.WriteLine("[ads] banner loaded " + adUnitId + (request != null ? request.DescribeExtras() : string.Empty));
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (destroyed)
            {
                Console.WriteLine("[ads] banner show ignored, view destroyed " + MobileAds.Describe(adUnitId));
                return;
            }
            visible = true;
            Console.WriteLine("[ads] banner shown " + MobileAds.Describe(adUnitId) + " at " + position
                + (loaded ? string.Empty : " (nothing loaded yet)"));
        }

        public void Hide()
        {
            if (destroyed) return;
            if (!visible) return;
            visible = false;
            Console.WriteLine("[ads] banner hidden " + MobileAds.Describe(adUnitId));
        }

        public void Destroy()
        {
            if (destroyed) return;
            destroyed = true;
            loaded = false;
            visible = false;
            Console.WriteLine("[ads] banner destroyed " + MobileAds.Describe(adUnitId));
        }
    }
}
