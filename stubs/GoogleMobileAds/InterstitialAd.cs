// Stand-in for the mobile ad SDK's interstitial ad (namespace GoogleMobileAds.Api): shown once a
// load, opening then closed straight away (see AdUnit).
namespace GoogleMobileAds.Api
{
    public class InterstitialAd : AdUnit
    {
        public InterstitialAd(string adUnitId) : base("interstitial", adUnitId) { }
    }
}
