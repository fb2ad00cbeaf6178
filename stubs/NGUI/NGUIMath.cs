// Stand-in for NGUI's NGUIMath (the spring step only).
using System;

public static class NGUIMath
{
    /// <summary>
    /// One frame of a spring toward the target: the gap shrinks by exp(-strength * deltaTime), so
    /// repeated calls converge on it.
    /// </summary>
    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        return to + (from - to) * MathF.Exp(-strength * deltaTime);
    }
}
