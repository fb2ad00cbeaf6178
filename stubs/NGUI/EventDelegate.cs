// Stand-in for NGUI's EventDelegate: a callback held in a list that a button click or a tween finish runs.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate(Callback _callback)
    {
        callback = _callback;
    }

    /// <summary>Replaces everything in the list with this one callback.</summary>
    public static void Set(List<EventDelegate> _list, Callback _callback)
    {
        _list.Clear();
        _list.Add(new EventDelegate(_callback));
    }

    /// <summary>Runs each entry once, over a copy, so a callback may replace the list.</summary>
    public static void Execute(List<EventDelegate> _list)
    {
        foreach (EventDelegate _del in _list.ToArray())
        {
            _del.callback?.Invoke();
        }
    }
}
