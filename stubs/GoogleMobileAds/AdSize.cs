// Stand-in for the mobile ad SDK's banner size (namespace GoogleMobileAds.Api).
// Written from its callers in src/ only: the two sizes the banner code picks from.
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        private readonly string name;
        private readonly int width;   // in density-independent pixels; 0 means the full screen width
        private readonly int height;

        private AdSize(string name, int width, int height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }

        /// <summary>The standard 320x50 banner.</summary>
        public static readonly AdSize Banner = new AdSize("Banner", 320, 50);

        /// <summary>A banner as wide as the screen, 50 high.</summary>
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner", 0, 50);

        public override string ToString()
        {
            return width == 0 ? name + " full-width x " + height : name + " " + width + "x" + height;
        }
    }
}
