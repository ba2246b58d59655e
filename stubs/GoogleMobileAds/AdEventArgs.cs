// Stand-in for the mobile ad SDK's event argument types (namespace GoogleMobileAds.Api):
// the load failure arguments and the reward a rewarded video grants. Written from src/ only.
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        internal AdFailedToLoadEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>Why the load failed.</summary>
        public string Message { get; private set; }
    }

    public class Reward : EventArgs
    {
        internal Reward(string type, double amount)
        {
            Type = type;
            Amount = amount;
        }

        public string Type { get; private set; }
        public double Amount { get; private set; }
    }
}
