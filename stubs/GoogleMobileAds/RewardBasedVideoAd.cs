// Stand-in for the mobile ad SDK's rewarded video singleton (namespace GoogleMobileAds.Api).
// Written from its callers in src/ only. A load succeeds at once for any non-empty unit id and
// raises OnAdLoaded; Show of a loaded video raises OnAdOpening, OnAdStarted, OnAdRewarded (the
// video is watched to the end) and OnAdClosed, and uses the video up. Every step is printed.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private const string RewardType = "reward";
        private const double RewardAmount = 1.0;

        private static RewardBasedVideoAd instance;

        private string adUnitId;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private RewardBasedVideoAd()
        {
        }

        /// <summary>The one rewarded video object of the app, made on first use.</summary>
        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null) instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            if (string.IsNullOrEmpty(adUnitId))
            {
                loaded = false;
                Console.WriteLine("[ads] rewarded video failed to load: no ad unit id");
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs("no ad unit id"));
                return;
            }
            loaded = true;
            Console.WriteLine("[ads] rewarded video loaded " + adUnitId + (request != null ? request.DescribeExtras() : string.Empty));
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                Console.WriteLine("[ads] rewarded video show ignored, not loaded " + MobileAds.Describe(adUnitId));
                return;
            }
            loaded = false;
            Console.WriteLine("[ads] rewarded video opening " + adUnitId);
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            Console.WriteLine("[ads] rewarded video started " + adUnitId);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            Reward reward = new Reward(RewardType, RewardAmount);
            Console.WriteLine("[ads] rewarded video rewarded " + reward.Type + " x" + reward.Amount + " " + adUnitId);
            if (OnAdRewarded != null) OnAdRewarded(this, reward);
            Console.WriteLine("[ads] rewarded video closed " + adUnitId);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
