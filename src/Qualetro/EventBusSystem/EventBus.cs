using System;
using System.Collections.Generic;

namespace Qualetro.EventBusSystem
{
    /// <summary>
    /// Handlers run at once, in the order they subscribed, over a copy of the list, so a handler may
    /// subscribe or unsubscribe while an event runs. Nothing is de-duplicated: a handler subscribed
    /// twice runs twice, and Unsubscribe removes one of them.
    /// </summary>
    public static class EventBus
    {
        private static class Handlers<T>
        {
            public static readonly List<Delegate> list = new List<Delegate>();
        }

        public static void Subscribe<T>(Action<T> _handler)
        {
            Handlers<T>.list.Add(_handler);
        }

        public static void Subscribe<T>(Action<T, object> _handler)
        {
            Handlers<T>.list.Add(_handler);
        }

        public static void Unsubscribe<T>(Action<T> _handler)
        {
            Handlers<T>.list.Remove(_handler);
        }

        public static void Unsubscribe<T>(Action<T, object> _handler)
        {
            Handlers<T>.list.Remove(_handler);
        }

        /// <summary>
        /// Reaches only the handlers without a payload.
        /// </summary>
        public static void Dispatch<T>(T _e)
        {
            Run(_e, null, false);
        }

        /// <summary>
        /// Reaches the handlers with a payload and also those without one: GameManager moves the
        /// banner on ChangeScene in its handler without a payload, and ChangeScene is only ever sent
        /// with one.
        /// </summary>
        public static void Dispatch<T>(T _e, object _param)
        {
            Run(_e, _param, true);
        }

        private static void Run<T>(T _e, object _param, bool _withParam)
        {
            foreach (Delegate handler in Handlers<T>.list.ToArray())
            {
                Action<T> noParam = handler as Action<T>;
                if (noParam != null)
                {
                    noParam(_e);
                }
                else if (_withParam)
                {
                    ((Action<T, object>)handler)(_e, _param);
                }
            }
        }
    }
}
