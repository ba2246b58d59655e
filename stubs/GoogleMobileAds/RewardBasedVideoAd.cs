// Stand-in for the mobile ad SDK's rewarded video singleton (namespace GoogleMobileAds.Api): a
// show raises OnAdOpening, OnAdStarted, OnAdRewarded (the video is watched to the end) and
// OnAdClosed, and uses the video up (see AdUnit).
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd : AdUnit
    {
        private const string RewardType = "reward";
        private const double RewardAmount = 1.0;

        private static RewardBasedVideoAd instance;

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd() : base("rewarded video", null) { }

        /// <summary>The one rewarded video object of the app, made on first use.</summary>
        public static RewardBasedVideoAd Instance => instance ?? (instance = new RewardBasedVideoAd());

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            LoadAd(request);
        }

        protected override void Shown()
        {
            Print("started " + adUnitId);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            Reward reward = new Reward(RewardType, RewardAmount);
            Print("rewarded " + reward.Type + " x" + reward.Amount + " " + adUnitId);
            OnAdRewarded?.Invoke(this, reward);
        }
    }
}
