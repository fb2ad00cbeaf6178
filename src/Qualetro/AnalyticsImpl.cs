/*
 * Defines the default analytics implementation: a set of event-name constants and one virtual
 * method per tracking call, each with an empty body. AnalyticControl holds the instance that Make
 * returns and routes every call to it. A subclass that overrides these methods changes what
 * tracking does, once Make returns that subclass.
 */
using System.Collections.Generic;

namespace Qualetro
{
    public class AnalyticsImpl {

        /// <summary>
        /// These are static readonly fields, not const, so the strings are read at run time instead
        /// of being copied into callers at build time.
        /// </summary>
        public static readonly string EVENT_ERROR_CLIENT = "ERROR_CLIENT";
        public static readonly string EVENT_ERROR_SEREVR = "ERROR_SEREVR";
        public static readonly string EVENT_LOGIN = "LOGIN";
        public static readonly string EVENT_PAGE_VIEW = "PAGE_VIEW";
        public static readonly string EVENT_PROMOTION_CLICK = "PROMOTION_CLICK";
        public static readonly string EVENT_PROMOTION_INSTALLED = "PROMOTION_INSTALLED";
        public static readonly string EVENT_SOCIAL = "SOCIAL";
        public static readonly string EVENT_WATCH = "WATCH";
        public static readonly string EVENT_WATCH_COMPLETE = "WATCH_COMPLETE";
        public static readonly string EVENT_BUY = "BUY";
        public static readonly string EVENT_BUY_COMPLETE = "BUY_COMPLETE";
        public static readonly string EVENT_USE = "USE";
        public static readonly string EVENT_PURCHASING = "PURCHASING";
        public static readonly string EVENT_TUTORIAL_COMPLETE = "TUTORIAL_COMPLETE";
        public static readonly string EVENT_GAME_PLAYING = "GAME_PLAYING";
        public static readonly string EVENT_GAME_CLEAR = "GAME_CLEAR";

        /// <summary>
        /// Returns a plain AnalyticsImpl; the type created here decides which implementation
        /// AnalyticControl uses for the whole run.
        /// </summary>
        public static AnalyticsImpl Make() {
            return new AnalyticsImpl ();
        }

        /// <summary>
        /// An empty virtual body means any call that a subclass does not override is silently
        /// dropped.
        /// </summary>
        public virtual void TrackClientError(string code, string where, string desc = null)
        {
        }

        public virtual void TrackServerError(string code, string where, string desc = null)
        {
        }

        public virtual void SetUserId(string uid)
        {
        }

        public virtual void TrackLogin(string uid, string platformType = null)
        {
        }

        public virtual void TrackView(string view, string extra = null)
        {
        }

        public virtual void TrackPromotionClickDownload(string appId)
        {
        }

        public virtual void TrackPromotionInstalled(string appId)
        {
        }

        public virtual void TrackSocial(string action, int amount = 1)
        {
        }

        /// <summary>
        /// Defaults on a virtual method come from the reference type at the call site, so through
        /// an AnalyticsImpl reference these defaults apply even if an override declares different
        /// ones.
        /// </summary>
        public virtual void TrackWatchAds(string view,Dictionary<string, object> parameters = null)
        {
        }

        public virtual void TrackWatchAdsComplete(string view, Dictionary<string, object> parameters = null)
        {
        }

        public virtual void TrackBuy(string item, int amount = 1, string where = null)
        {
        }

        public virtual void TrackBuyComplete(string item, int amount = 1, string where = null)
        {
        }

        public virtual void TrackUse(string item, int amount = 1, string where = null)
        {
        }

        public virtual void TrackPurchasing(string productId, float price, string desc = null)
        {
        }

        public virtual void TrackPurchaseComplete(string productId, float price, string desc = null)
        {
        }

        public virtual void TrackTutorial(int tutorialId)
        {
        }

        public virtual void TrackTutorialStart(int tutorialId)
        {
        }

        public virtual void TrackTutorialEnd(int tutorialId)
        {
        }

        public virtual void TrackPlaying(int gameId)
        {
        }

        public virtual void TrackPlayingStart(int gameId)
        {
        }

        /// <summary>
        /// The clear flag and score travel together, so a single method covers both cleared and
        /// uncleared plays.
        /// </summary>
        public virtual void TrackPlayingEnd(int gameId, float score, bool clear, Dictionary<string, object> parameters = null)
        {
        }

        /// <summary>
        /// Takes any event name and parameter dictionary, for events that have no dedicated method.
        /// </summary>
        public virtual void TrackCustomEvent(string eventName, Dictionary<string, object> parameters) {

        }
    }
}
