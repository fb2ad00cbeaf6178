/*
 * Static helpers that play a selection or success haptic through MMVibrationManager, but only
 * while the user's Taptic setting in UserStorage is on.
 */
using MoreMountains.NiceVibrations;

public class TapticManager
{
    public static void Selection()
    {
        if (IsOff())
        {
            return;
        }

        MMVibrationManager.Haptic(HapticTypes.Selection);
    }

    public static void Success()
    {
        if (IsOff())
        {
            return;
        }

        MMVibrationManager.Haptic(HapticTypes.Success);
    }

    private static bool IsOff()
    {
        return !UserStorage.Taptic;
    }
}
