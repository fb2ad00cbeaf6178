// Stands in for MoreMountains NiceVibrations' MMVibrationManager: it only logs the haptic asked for.
// The game keeps the HapticTypes enum in its own assembly, so it arrives here as System.Enum.
using System;

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void Haptic(Enum type) { Console.WriteLine("[NiceVibrations] haptic " + type); }
    }
}
