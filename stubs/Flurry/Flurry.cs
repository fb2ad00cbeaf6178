// Stands in for the Flurry Analytics Unity plugin (namespace Analytics): it only logs what it is asked.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    public enum LogLevel { All }

    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }

    public class Flurry : MonoSingleton<Flurry>
    {
        public void SetLogLevel(LogLevel level) { Console.WriteLine("[Flurry] log level " + level); }

        /// <summary>
        /// Both keys are ignored here and no session starts, whereas the plugin starts one with the
        /// key for the running platform.
        /// </summary>
        public void StartSession(string apiKeyAndroid, string apiKeyIos) { Console.WriteLine("[Flurry] start session"); }

        public void LogEvent(string eventName) { Console.WriteLine("[Flurry] event " + eventName); }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            string text = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("[Flurry] event " + eventName + " {" + text + "}");
        }
    }
}
