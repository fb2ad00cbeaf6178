/*
 * Gives the app one static entry point for analytics tracking. Each public method forwards its
 * arguments unchanged to a single AnalyticsImpl, which the static constructor gets from
 * AnalyticsImpl.Make. Make returns the base class, whose methods are empty, so with the shown code
 * every call here records nothing.
 */
using System.Collections.Generic;

namespace Qualetro
{
    public sealed class AnalyticControl
    {
        /// <summary>
        /// Shared by every static call; assigned once and read-only afterwards.
        /// </summary>
        private static readonly AnalyticsImpl impl;

        /// <summary>
        /// The runtime runs this before the first use of any member, so Make is called once per
        /// application domain.
        /// </summary>
        static AnalyticControl() {
            impl = AnalyticsImpl.Make ();
        }


        /// <summary>
        /// Omitted optional arguments take the defaults declared here and are then passed on
        /// explicitly, so the defaults on the impl methods never come into play.
        /// </summary>
        public static void TrackClientError(string code, string where, string desc = null)
        {
            impl.TrackClientError (code, where, desc);
        }

        public static void TrackServerError(string code, string where, string desc = null)
        {
            impl.TrackServerError (code, where, desc);
        }

        public static void SetUserId(string uid)
        {
            impl.SetUserId (uid);
        }

        public static void TrackLogin(string uid, string platformType = null)
        {
            impl.TrackLogin (uid, platformType);
        }

        public static void TrackView(string view, string extra = null)
        {
            impl.TrackView (view, extra);
        }

        public static void TrackPromotionClickDownload(string appId)
        {
            impl.TrackPromotionClickDownload (appId);
        }

        public static void TrackPromotionInstalled(string appId)
        {
            impl.TrackPromotionInstalled (appId);
        }

        public static void TrackSocial(string action, int amount = 1)
        {
            impl.TrackSocial (action, amount);
        }

        /// <summary>
        /// A null parameters dictionary is forwarded as null; no empty dictionary is put in its
        /// place.
        /// </summary>
        public static void TrackWatchAds(string view, Dictionary<string, object> parameters = null)
        {
            impl.TrackWatchAds (view, parameters);
        }

        public static void TrackWatchAdsComplete(string view, Dictionary<string, object> parameters = null)
        {
            impl.TrackWatchAdsComplete (view, parameters);
        }

        public static void TrackBuy(string item, int amount = 1, string where = null)
        {
            impl.TrackBuy (item, amount, where);
        }

        public static void TrackBuyComplete(string item, int amount = 1, string where = null)
        {
            impl.TrackBuyComplete (item, amount, where);
        }

        public static void TrackUse(string item, int amount = 1, string where = null)
        {
            impl.TrackUse (item, amount, where);
        }

        public static void TrackPurchasing(string productId, float price, string desc = null)
        {
            impl.TrackPurchasing (productId, price, desc);
        }

        public static void TrackPurchaseComplete(string productId, float price, string desc = null)
        {
            impl.TrackPurchaseComplete (productId, price, desc);
        }

        public static void TrackTutorial(int tutorialId)
        {
            impl.TrackTutorial (tutorialId);
        }

        public static void TrackTutorialStart(int tutorialId)
        {
            impl.TrackTutorialStart (tutorialId);
        }

        public static void TrackTutorialEnd(int tutorialId)
        {
            impl.TrackTutorialEnd (tutorialId);
        }

        public static void TrackPlaying(int gameId)
        {
            impl.TrackPlaying (gameId);
        }

        public static void TrackPlayingStart(int gameId)
        {
            impl.TrackPlayingStart (gameId);
        }

        /// <summary>
        /// Score, clear flag and optional parameters all go to the impl in one call; this class
        /// does not require a start call first.
        /// </summary>
        public static void TrackPlayingEnd(int gameId, float score, bool clear, Dictionary<string, object> parameters = null)
        {
            impl.TrackPlayingEnd (gameId, score, clear, parameters);
        }

        /// <summary>
        /// Unlike the other methods, parameters has no default here, so callers must pass a
        /// dictionary or null.
        /// </summary>
        public static void TrackCustomEvent(string eventName, Dictionary<string, object> parameters) {
            impl.TrackCustomEvent (eventName, parameters);
        }
    }
}
