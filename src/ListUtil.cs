using System;
using System.Collections.Generic;
using System.Linq;

public static class ListUtil
{
    /// <summary>
    /// The elements of _a that are not in _b, compared with Equals, in the order of _a.
    /// </summary>
    public static List<T> Except<T>(T[] _a, T[] _b)
    {
        return _a.Where(e => Array.IndexOf(_b, e) < 0).ToList();
    }

    public static List<T> Where<T>(T[] _a, Func<T, bool> _predicate)
    {
        return _a.Where(_predicate).ToList();
    }
}
