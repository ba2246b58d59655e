// Stand-in for the social sign-in SDK's callback delegate types (namespace Facebook.Unity).
// Written from their callers in src/ only.
namespace Facebook.Unity
{
    /// <summary>Called once the SDK has finished starting.</summary>
    public delegate void InitDelegate();

    /// <summary>Called when the SDK covers or uncovers the game; the argument is whether the game is shown.</summary>
    public delegate void HideUnityDelegate(bool isUnityShown);
}
