// Stand-in for the mobile ad SDK (namespace GoogleMobileAds.Api): what its banner, interstitial
// and rewarded video share. A load succeeds at once for any non-empty unit id and raises
// OnAdLoaded (an empty id fails to load); a full-screen show raises OnAdOpening, then the kind's
// own events, then OnAdClosed, and uses the ad up. Every step is printed as "[ads] KIND ...".
using System;

namespace GoogleMobileAds.Api
{
    public abstract class AdUnit
    {
        readonly string kind;
        protected string adUnitId;
        protected bool loaded;
        protected bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected AdUnit(string kind, string adUnitId)
        {
            this.kind = kind;
            this.adUnitId = adUnitId;
        }

        protected void Print(string what) => Console.WriteLine("[ads] " + kind + " " + what);

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
            {
                Print("load ignored, destroyed " + MobileAds.Describe(adUnitId));
                return;
            }
            if (string.IsNullOrEmpty(adUnitId))
            {
                loaded = false;
                Print("failed to load: no ad unit id");
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs("no ad unit id"));
                return;
            }
            loaded = true;
            Loaded();
            Print("loaded " + adUnitId + (request != null ? request.DescribeExtras() : string.Empty));
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Loaded() { }

        public bool IsLoaded() => loaded && !destroyed;

        /// <summary>Shows a loaded full-screen ad: opening, the kind's own events, closed.</summary>
        public void Show()
        {
            if (!IsLoaded())
            {
                Print("show ignored, not loaded " + MobileAds.Describe(adUnitId));
                return;
            }
            loaded = false;
            Print("opening " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Shown();
            Print("closed " + adUnitId);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Shown() { }

        public virtual void Destroy()
        {
            if (destroyed) return;
            destroyed = true;
            loaded = false;
            Print("destroyed " + MobileAds.Describe(adUnitId));
        }
    }
}
