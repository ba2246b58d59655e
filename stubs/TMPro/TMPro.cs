// Stand-in for the TMPro text package: the scripts only import the namespace.
namespace TMPro
{
    internal static class TMPro { }
}
