// Stand-in for the social sign-in SDK's static entry point (namespace Facebook.Unity).
// Written from its callers in src/ only. Init completes at once (nothing is contacted) and calls
// its callback before returning; the SDK never covers the game here, so the hide callback is
// never called. Every call is printed.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            if (IsInitialized)
            {
                Console.WriteLine("[fb] init ignored, already initialized");
                return;
            }
            IsInitialized = true;
            Console.WriteLine("[fb] initialized");
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>Logs the app activation event; before Init it is refused, as the SDK needs starting first.</summary>
        public static void ActivateApp()
        {
            if (!IsInitialized)
            {
                Console.WriteLine("[fb] activate app refused, not initialized");
                return;
            }
            Console.WriteLine("[fb] app activated");
        }
    }
}
