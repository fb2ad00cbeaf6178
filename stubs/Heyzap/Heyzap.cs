// Stands in for the Heyzap ads SDK (HeyzapAds, the interstitial, video, incentivized and banner ad
// types). A fetched ad is available; a shown ad plays at once and reports through its display
// listener on later frames: "show", for an incentivized ad "incentivized_result_complete", then "hide".
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        /// <summary>
        /// This only logs: the options flags are ignored and no SDK is started.
        /// </summary>
        public static void Start(string _publisherId, int _options) => Debug.Log("[Heyzap] start " + _publisherId);

        public static void SetGdprConsent(bool _consent) => Debug.Log("[Heyzap] GDPR consent " + _consent);
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string _state, string _tag);
        static readonly HZAd ad = new HZAd("interstitial");
        public static void Fetch() => ad.Fetch();
        public static bool IsAvailable() => ad.available;
        public static void Show() => ad.Show();
        public static void SetDisplayListener(AdDisplayListener _listener) => ad.listener = (s, t) => _listener(s, t);
    }

    public static class HZVideoAd
    {
        static readonly HZAd ad = new HZAd("video");
        public static void Fetch() => ad.Fetch();
        public static bool IsAvailable() => ad.available;
        public static void Show() => ad.Show();
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string _state, string _tag);
        static readonly HZAd ad = new HZAd("incentivized", "incentivized_result_complete");
        public static void Fetch() => ad.Fetch();
        public static bool IsAvailable() => ad.available;
        public static void Show() => ad.Show();
        public static void SetDisplayListener(AdDisplayListener _listener) => ad.listener = (s, t) => _listener(s, t);
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string _state, string _tag);
        static Action<string, string> listener;

        public static void ShowWithOptions(HZBannerShowOptions _options)
        {
            Debug.Log("[Heyzap] banner shown at " + _options.Position);
            HZAd.Later(() => listener?.Invoke("loaded", "default"));
        }

        public static void Hide() => Debug.Log("[Heyzap] banner hidden");

        public static void SetDisplayListener(AdDisplayListener _listener) => listener = (s, t) => _listener(s, t);
    }

    /// <summary>One ad type: fetched, shown to the end, fetched again once hidden.</summary>
    class HZAd
    {
        readonly string name;
        readonly string[] states;
        internal bool available;
        internal Action<string, string> listener;

        internal HZAd(string _name, params string[] _results)
        {
            name = _name;
            states = ["show", .. _results, "hide"];
        }

        /// <summary>
        /// The ad becomes available at once here, whereas the SDK loads it over the network before
        /// IsAvailable turns true.
        /// </summary>
        internal void Fetch() => available = true;

        internal void Show()
        {
            if (!available)
            {
                Debug.Log("[Heyzap] no " + name + " ad to show");
                Later(() => listener?.Invoke("failed", "default"));
                return;
            }
            Debug.Log("[Heyzap] showing " + name + " ad");
            available = false;
            Action[] steps = Array.ConvertAll(states, s => (Action)(() => {
                Debug.Log("[Heyzap] " + name + " ad: " + s);
                listener?.Invoke(s, "default");
            }));
            Later([.. steps, Fetch]);
        }

        /// <summary>Runs the steps on the following frames, one a frame.</summary>
        internal static void Later(params Action[] _steps) => LaterFrames.Run("Heyzap", _steps);
    }
}
