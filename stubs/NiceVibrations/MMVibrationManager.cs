// Stand-in for the MoreMountains.NiceVibrations haptics package (a device feature): each haptic
// is printed so a run shows it.
using System;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact, RigidImpact, SoftImpact, None }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
            => Console.WriteLine("[haptic] " + type);
    }
}
