// Stand-in for the mobile ad SDK's start-up entry point (namespace GoogleMobileAds.Api).
// Written from its callers in src/ only; nothing is contacted, the call is only recorded and printed.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        private static string initializedAppId;

        /// <summary>Starts the SDK for an app id. Repeated calls are printed and otherwise ignored.</summary>
        public static void Initialize(string appId)
        {
            if (initializedAppId != null)
            {
                Console.WriteLine("[ads] already initialized with " + Describe(initializedAppId) + ", initialize " + Describe(appId) + " ignored");
                return;
            }
            initializedAppId = appId ?? string.Empty;
            Console.WriteLine("[ads] initialized app " + Describe(appId));
        }

        internal static string Describe(string id)
        {
            return string.IsNullOrEmpty(id) ? "(no id)" : id;
        }
    }
}
