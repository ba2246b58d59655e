// Stand-in for the mobile ad SDK's banner view (namespace GoogleMobileAds.Api).
// A loaded banner is visible until hidden (see AdUnit).

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Nothing is drawn here: Show and Hide only flip a flag and print a line, while the SDK's
    /// banner shows on screen.
    /// </summary>
    public class BannerView : AdUnit
    {
        private readonly AdSize size;
        private readonly AdPosition position;
        private bool visible;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base("banner", adUnitId)
        {
            this.size = adSize ?? AdSize.Banner;
            this.position = position;
            Print("created " + MobileAds.Describe(adUnitId) + " " + size + " at " + position);
        }

        /// <summary>A loaded banner is visible until hidden.</summary>
        protected override void Loaded() => visible = true;

        public new void Show()
        {
            if (destroyed)
            {
                Print("show ignored, view destroyed " + MobileAds.Describe(adUnitId));
                return;
            }
            visible = true;
            Print("shown " + MobileAds.Describe(adUnitId) + " at " + position + (loaded ? string.Empty : " (nothing loaded yet)"));
        }

        public void Hide()
        {
            if (destroyed || !visible) return;
            visible = false;
            Print("hidden " + MobileAds.Describe(adUnitId));
        }

        public override void Destroy()
        {
            visible = false;
            base.Destroy();
        }
    }
}
