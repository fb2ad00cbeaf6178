public static class EasingUtil
{
    /// <summary>
    /// Quadratic ease-in: from _begin at time 0 to _begin + _change at _duration.
    /// </summary>
    public static float QuadIn(float _time, float _begin, float _change, float _duration)
    {
        _time /= _duration;
        return _change * _time * _time + _begin;
    }
}
