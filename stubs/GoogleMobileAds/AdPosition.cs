// Stand-in for the mobile ad SDK's banner position (namespace GoogleMobileAds.Api).
// Written from its callers in src/ only.
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom
    }
}
