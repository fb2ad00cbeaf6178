/*
 * Holds the game's shared configuration as static fields. These include server versions and
 * addresses that start empty and are meant to be set at runtime, and key strings grouped as
 * user-default keys. There are also folders under Unity's persistent data path, ad and leaderboard
 * identifiers, achievement identifiers, store product identifiers with their granted amounts, and
 * reward counts. The last two fields give the final ModeType of the theme and hard ranges, which
 * EnumUtil uses as inclusive bounds. Every field except the first six is static readonly, so its
 * value is fixed once the type initializes.
 */
using System.Text;
using System.IO;

namespace Qualetro
{
    public static class Constants
    {


        /// <summary>
        /// These six are plain statics, not readonly. They hold an empty string or 0 until other
        /// code assigns them, and any read before that sees those defaults.
        /// </summary>
        public static string APP_URL = string.Empty;
        public static int DB_VERSION = 0;
        public static string DB_URL = string.Empty;
        public static int L10N_VERSION = 0;
        public static string L10N_URL = string.Empty;
        public static string L10N_ZIP_URL = string.Empty;


        #region UserDefault-related keys
        /// <summary>
        /// Converted to UTF-8 once during type initialization. Readonly pins only the array
        /// reference, so every reader shares the same bytes, and writing into the array would
        /// change them for all readers. Any edit to the source string gives different bytes.
        /// </summary>
        public static readonly byte[] ENC_SALT = Encoding.UTF8.GetBytes("YOUR_ENC_SALT");
        /// <summary>
        /// Every string in this region is distinct from the others. Some are short abbreviations
        /// and some carry a User. prefix. Lookups depend only on the string, so editing a value
        /// makes the key name a different entry than data stored under the old string.
        /// </summary>
        public static readonly string KEY_NOTIFICATION = "noti";
        public static readonly string KEY_SHOW_NOTIFICATION_PANEL = "snotip";
        public static readonly string KEY_DAILY_PUZZLE_OPEN = "dpo";
        public static readonly string KEY_NEXT_DAILY_PUZZLE_OPEN_DATE = "ndpod";
        public static readonly string KEY_CUR_DAILY_DAY = "cdd";
        public static readonly string KEY_CUR_DAILY_INDEX = "cdi";
        public static readonly string KEY_NEXT_SUBS_REWARD_DATE = "nsrd";
        public static readonly string KEY_CUR_STAGE_THEME = "cst";
        public static readonly string KEY_BUNDLE_VERSION = "BundleVer";
        public static readonly string KEY_HINT_TUTORIAL = "HintTuto";
        public static readonly string KEY_COIN_TUTORIAL = "CoinTuto";
        public static readonly string KEY_HINT = "User.Hint";
        /// <summary>
        /// The field name and its string differ in wording; anything that reads or writes this key
        /// goes by the string User.CurLevel.
        /// </summary>
        public static readonly string KEY_CUR_STAGE_TYPE = "User.CurLevel";
        public static readonly string KEY_OPEN_LEVEL = "User.OpenLevel";
        public static readonly string KEY_CUR_PLAYER = "User.CurPlayer";
        public static readonly string KEY_MY_PLAYERS = "User.MyPlayers";
        public static readonly string KEY_PURCHASED_STAGE = "purs";
        public static readonly string KEY_TOTAL_PLAYING_GAMES = "User.TotalPlayingGames";
        public static readonly string KEY_TOTAL_STAR = "User.TotalStar";
        public static readonly string KEY_STAR_FOR_REWARD = "starfr";
        public static readonly string KEY_RECEIVE_STEP_1_COIN_BY_STARS = "rs1cbs";
        public static readonly string KEY_PUSH_TIMES = "User.PushTimes";
        public static readonly string KEY_PLAY_DAYS = "User.PlayDays";
        public static readonly string KEY_HINT_USE_TIMES = "User.HintUseTimes";
        public static readonly string KEY_REVIEW = "Review";
        public static readonly string KEY_STAGE_DATAS = "StageDatas";
        public static readonly string KEY_TOTAL_PERFECT = "tp";
        public static readonly string KEY_COIN = "coin";
        public static readonly string KEY_AD_COIN_FIRST = "adCoinF";
        public static readonly string KEY_AD_COUNT_FOR_COIN = "adCountCoin";
        public static readonly string KEY_ATTENDANCE = "atten";
        public static readonly string KEY_ATTENDANCE_REWARD = "attenR";
        public static readonly string KEY_ATTENDANCE_AD_REWARD = "attenAR";
        public static readonly string KEY_BANK_NO_FIRST = "bnf";
        public static readonly string KEY_BANK_CLOSE_DATE = "bcd";
        public static readonly string KEY_PERFECT_NUM_IN_TIME = "pnit";
        #endregion

        #region path-related keys
        /// <summary>
        /// Each path joins persistentDataPath with a fixed folder name through Path.Combine, using
        /// the platform separator, which gives the sibling folders res, notice, stage and map.
        /// These run during type initialization, no later than the first read of a static field
        /// here. Unity only allows persistentDataPath on the main thread, so the first use of
        /// Constants should happen there.
        /// </summary>
        public static readonly string RES_PATH = Path.Combine(UnityEngine.Application.persistentDataPath, "res");
        public static readonly string NOTICE_PATH = Path.Combine(UnityEngine.Application.persistentDataPath, "notice");
        public static readonly string STAGE_PATH = Path.Combine(UnityEngine.Application.persistentDataPath, "stage");
        public static readonly string MAP_PATH = Path.Combine(UnityEngine.Application.persistentDataPath, "map");
        #endregion

        #region App MetaData
        /// <summary>
        /// Application and unit identifiers for ads, one per format: banner, interstitial, image
        /// interstitial and video.
        /// </summary>
        public static readonly string AD_APP_ID = "YOUR_ADMOB_APP_ID";
        public static readonly string AD_UNIT_BANNER1 = "YOUR_ADMOB_BANNER_UNIT_ID";
        public static readonly string AD_UNIT_INTERSTITIAL1 = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        public static readonly string AD_UNIT_INTERSTITIAL_IMAGE = "YOUR_ADMOB_INTERSTITIAL_IMAGE_UNIT_ID";
        public static readonly string AD_UNIT_VIDEO1 = "YOUR_ADMOB_VIDEO_UNIT_ID";

        /// <summary>
        /// These leaderboard identifiers are lowercase strings that differ from the KEY_TOTAL_STAR
        /// and KEY_TOTAL_PERFECT storage keys, so the two sets are not interchangeable.
        /// </summary>
        public static readonly string LEADERBOARD_TOTAL_STAR = "total_stars";
        public static readonly string LEADERBOARD_TOTAL_PERFECT = "total_perfect";
        #endregion

        #region Achievement IDs

        /// <summary>
        /// Each achievement id string repeats its field name exactly, so renaming one without the
        /// other makes them disagree. Every group is ordered by ascending threshold; this one has
        /// nine player-count steps from 5 to 90.
        /// </summary>
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_5 = "ACHIEVEMENT_MY_PLAYER_NUM_5";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_10 = "ACHIEVEMENT_MY_PLAYER_NUM_10";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_15 = "ACHIEVEMENT_MY_PLAYER_NUM_15";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_25 = "ACHIEVEMENT_MY_PLAYER_NUM_25";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_35 = "ACHIEVEMENT_MY_PLAYER_NUM_35";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_45 = "ACHIEVEMENT_MY_PLAYER_NUM_45";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_60 = "ACHIEVEMENT_MY_PLAYER_NUM_60";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_75 = "ACHIEVEMENT_MY_PLAYER_NUM_75";
        public static readonly string ACHIEVEMENT_MY_PLAYER_NUM_90 = "ACHIEVEMENT_MY_PLAYER_NUM_90";

        /// <summary>
        /// Fifteen hint-use steps, from 5 up to 10000.
        /// </summary>
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_5 = "ACHIEVEMENT_HINT_USE_TIMES_5";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_10 = "ACHIEVEMENT_HINT_USE_TIMES_10";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_20 = "ACHIEVEMENT_HINT_USE_TIMES_20";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_30 = "ACHIEVEMENT_HINT_USE_TIMES_30";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_50 = "ACHIEVEMENT_HINT_USE_TIMES_50";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_100 = "ACHIEVEMENT_HINT_USE_TIMES_100";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_200 = "ACHIEVEMENT_HINT_USE_TIMES_200";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_300 = "ACHIEVEMENT_HINT_USE_TIMES_300";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_500 = "ACHIEVEMENT_HINT_USE_TIMES_500";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_1000 = "ACHIEVEMENT_HINT_USE_TIMES_1000";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_2000 = "ACHIEVEMENT_HINT_USE_TIMES_2000";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_3000 = "ACHIEVEMENT_HINT_USE_TIMES_3000";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_5000 = "ACHIEVEMENT_HINT_USE_TIMES_5000";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_7500 = "ACHIEVEMENT_HINT_USE_TIMES_7500";
        public static readonly string ACHIEVEMENT_HINT_USE_TIMES_10000 = "ACHIEVEMENT_HINT_USE_TIMES_10000";

        /// <summary>
        /// Eleven star steps from 10 to 10000; the games-played group below uses the same eleven
        /// thresholds.
        /// </summary>
        public static readonly string ACHIEVEMENT_STARS_10 = "ACHIEVEMENT_STARS_10";
        public static readonly string ACHIEVEMENT_STARS_20 = "ACHIEVEMENT_STARS_20";
        public static readonly string ACHIEVEMENT_STARS_50 = "ACHIEVEMENT_STARS_50";
        public static readonly string ACHIEVEMENT_STARS_100 = "ACHIEVEMENT_STARS_100";
        public static readonly string ACHIEVEMENT_STARS_300 = "ACHIEVEMENT_STARS_300";
        public static readonly string ACHIEVEMENT_STARS_500 = "ACHIEVEMENT_STARS_500";
        public static readonly string ACHIEVEMENT_STARS_1000 = "ACHIEVEMENT_STARS_1000";
        public static readonly string ACHIEVEMENT_STARS_3000 = "ACHIEVEMENT_STARS_3000";
        public static readonly string ACHIEVEMENT_STARS_5000 = "ACHIEVEMENT_STARS_5000";
        public static readonly string ACHIEVEMENT_STARS_7500 = "ACHIEVEMENT_STARS_7500";
        public static readonly string ACHIEVEMENT_STARS_10000 = "ACHIEVEMENT_STARS_10000";

        /// <summary>
        /// Four steps, from 2 to 5.
        /// </summary>
        public static readonly string ACHIEVEMENT_OPEN_LEVEL_2 = "ACHIEVEMENT_OPEN_LEVEL_2";
        public static readonly string ACHIEVEMENT_OPEN_LEVEL_3 = "ACHIEVEMENT_OPEN_LEVEL_3";
        public static readonly string ACHIEVEMENT_OPEN_LEVEL_4 = "ACHIEVEMENT_OPEN_LEVEL_4";
        public static readonly string ACHIEVEMENT_OPEN_LEVEL_5 = "ACHIEVEMENT_OPEN_LEVEL_5";

        public static readonly string ACHIEVEMENT_PLAY_GAMES_10 = "ACHIEVEMENT_PLAY_GAMES_10";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_20 = "ACHIEVEMENT_PLAY_GAMES_20";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_50 = "ACHIEVEMENT_PLAY_GAMES_50";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_100 = "ACHIEVEMENT_PLAY_GAMES_100";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_300 = "ACHIEVEMENT_PLAY_GAMES_300";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_500 = "ACHIEVEMENT_PLAY_GAMES_500";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_1000 = "ACHIEVEMENT_PLAY_GAMES_1000";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_3000 = "ACHIEVEMENT_PLAY_GAMES_3000";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_5000 = "ACHIEVEMENT_PLAY_GAMES_5000";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_7500 = "ACHIEVEMENT_PLAY_GAMES_7500";
        public static readonly string ACHIEVEMENT_PLAY_GAMES_10000 = "ACHIEVEMENT_PLAY_GAMES_10000";

        /// <summary>
        /// Eleven push steps, from 100 up to 120000, far higher than the other groups.
        /// </summary>
        public static readonly string ACHIEVEMENT_PUSH_TIMES_100 = "ACHIEVEMENT_PUSH_TIMES_100";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_200 = "ACHIEVEMENT_PUSH_TIMES_200";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_500 = "ACHIEVEMENT_PUSH_TIMES_500";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_1000 = "ACHIEVEMENT_PUSH_TIMES_1000";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_5000 = "ACHIEVEMENT_PUSH_TIMES_5000";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_10000 = "ACHIEVEMENT_PUSH_TIMES_10000";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_30000 = "ACHIEVEMENT_PUSH_TIMES_30000";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_50000 = "ACHIEVEMENT_PUSH_TIMES_50000";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_70000 = "ACHIEVEMENT_PUSH_TIMES_70000";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_90000 = "ACHIEVEMENT_PUSH_TIMES_90000";
        public static readonly string ACHIEVEMENT_PUSH_TIMES_120000 = "ACHIEVEMENT_PUSH_TIMES_120000";

        /// <summary>
        /// Eleven play-day steps, ending at 365.
        /// </summary>
        public static readonly string ACHIEVEMENT_PLAY_2_DAYS = "ACHIEVEMENT_PLAY_2_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_4_DAYS = "ACHIEVEMENT_PLAY_4_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_7_DAYS = "ACHIEVEMENT_PLAY_7_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_20_DAYS = "ACHIEVEMENT_PLAY_20_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_50_DAYS = "ACHIEVEMENT_PLAY_50_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_100_DAYS = "ACHIEVEMENT_PLAY_100_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_150_DAYS = "ACHIEVEMENT_PLAY_150_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_200_DAYS = "ACHIEVEMENT_PLAY_200_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_250_DAYS = "ACHIEVEMENT_PLAY_250_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_300_DAYS = "ACHIEVEMENT_PLAY_300_DAYS";
        public static readonly string ACHIEVEMENT_PLAY_365_DAYS = "ACHIEVEMENT_PLAY_365_DAYS";

        /// <summary>
        /// Ten perfect-count steps, from 3 to 1200.
        /// </summary>
        public static readonly string ACHIEVEMENT_PERFECT_3 = "ACHIEVEMENT_PERFECT_3";
        public static readonly string ACHIEVEMENT_PERFECT_5 = "ACHIEVEMENT_PERFECT_5";
        public static readonly string ACHIEVEMENT_PERFECT_10 = "ACHIEVEMENT_PERFECT_10";
        public static readonly string ACHIEVEMENT_PERFECT_50 = "ACHIEVEMENT_PERFECT_50";
        public static readonly string ACHIEVEMENT_PERFECT_100 = "ACHIEVEMENT_PERFECT_100";
        public static readonly string ACHIEVEMENT_PERFECT_200 = "ACHIEVEMENT_PERFECT_200";
        public static readonly string ACHIEVEMENT_PERFECT_300 = "ACHIEVEMENT_PERFECT_300";
        public static readonly string ACHIEVEMENT_PERFECT_500 = "ACHIEVEMENT_PERFECT_500";
        public static readonly string ACHIEVEMENT_PERFECT_800 = "ACHIEVEMENT_PERFECT_800";
        public static readonly string ACHIEVEMENT_PERFECT_1200 = "ACHIEVEMENT_PERFECT_1200";
        #endregion

        #region PRODUCT IDs
        //실제 order시스템에 적용되는 pid. google::iap console의 상품 id를 의미합니다.
        public static readonly string PID_NO_ADS = "pidNoAds";
        /// <summary>
        /// Each product is three strings: the internal id on the line above, then store identifiers
        /// labelled Google and Apple. The same pattern repeats for every cash, coin and
        /// subscription product below.
        /// </summary>
        public static readonly string PID_NO_ADS_GOOGLE = "ps_aos_noads";
        public static readonly string PID_NO_ADS_APPLE = "ps_aos_noads";

        /// <summary>
        /// Six cash tiers follow, numbered 001 to 006, then six coin tiers with the same numbering.
        /// </summary>
        public static readonly string PID_CASH_001 = "pidCash001";
        public static readonly string PID_CASH_001_GOOGLE = "ps_aos_cash_001";
        public static readonly string PID_CASH_001_APPLE = "ps_aos_cash_001";

        public static readonly string PID_CASH_002 = "pidCash002";
        public static readonly string PID_CASH_002_GOOGLE = "ps_aos_cash_002";
        public static readonly string PID_CASH_002_APPLE = "ps_aos_cash_002";

        public static readonly string PID_CASH_003 = "pidCash003";
        public static readonly string PID_CASH_003_GOOGLE = "ps_aos_cash_003";
        public static readonly string PID_CASH_003_APPLE = "ps_aos_cash_003";

        public static readonly string PID_CASH_004 = "pidCash004";
        public static readonly string PID_CASH_004_GOOGLE = "ps_aos_cash_004";
        public static readonly string PID_CASH_004_APPLE = "ps_aos_cash_004";

        public static readonly string PID_CASH_005 = "pidCash005";
        public static readonly string PID_CASH_005_GOOGLE = "ps_aos_cash_005";
        public static readonly string PID_CASH_005_APPLE = "ps_aos_cash_005";

        public static readonly string PID_CASH_006 = "pidCash006";
        public static readonly string PID_CASH_006_GOOGLE = "ps_aos_cash_006";
        public static readonly string PID_CASH_006_APPLE = "ps_aos_cash_006";

        public static readonly string PID_COIN_001 = "pidCoin001";
        public static readonly string PID_COIN_001_GOOGLE = "ps_aos_coin_001";
        public static readonly string PID_COIN_001_APPLE = "ps_aos_coin_001";

        public static readonly string PID_COIN_002 = "pidCoin002";
        public static readonly string PID_COIN_002_GOOGLE = "ps_aos_coin_002";
        public static readonly string PID_COIN_002_APPLE = "ps_aos_coin_002";

        public static readonly string PID_COIN_003 = "pidCoin003";
        public static readonly string PID_COIN_003_GOOGLE = "ps_aos_coin_003";
        public static readonly string PID_COIN_003_APPLE = "ps_aos_coin_003";

        public static readonly string PID_COIN_004 = "pidCoin004";
        public static readonly string PID_COIN_004_GOOGLE = "ps_aos_coin_004";
        public static readonly string PID_COIN_004_APPLE = "ps_aos_coin_004";

        public static readonly string PID_COIN_005 = "pidCoin005";
        public static readonly string PID_COIN_005_GOOGLE = "ps_aos_coin_005";
        public static readonly string PID_COIN_005_APPLE = "ps_aos_coin_005";

        public static readonly string PID_COIN_006 = "pidCoin006";
        public static readonly string PID_COIN_006_GOOGLE = "ps_aos_coin_006";
        public static readonly string PID_COIN_006_APPLE = "ps_aos_coin_006";

        /// <summary>
        /// The subscription field names carry W, M and Y, but their store strings use no suffix,
        /// then 1, then 2, so matching must go by the string and not by the name.
        /// </summary>
        public static readonly string PID_SUBS_W_1 = "pidSubsW1";
        public static readonly string PID_SUBS_W_1_GOOGLE = "ps_aos_subscription";
        public static readonly string PID_SUBS_W_1_APPLE = "ps_aos_subscription";

        public static readonly string PID_SUBS_M_1 = "pidSubsM1";
        public static readonly string PID_SUBS_M_1_GOOGLE = "ps_aos_subscription1";
        public static readonly string PID_SUBS_M_1_APPLE = "ps_aos_subscription1";

        public static readonly string PID_SUBS_Y_1 = "pidSubsY1";
        public static readonly string PID_SUBS_Y_1_GOOGLE = "ps_aos_subscription2";
        public static readonly string PID_SUBS_Y_1_APPLE = "ps_aos_subscription2";

        /// <summary>
        /// Amounts are tied to products only by the shared number in their names; nothing here
        /// links PID_CASH_003 to PID_CASH_003_AMT. Across the tiers the amounts grow to 2.2, 5.5,
        /// 12, 25 and 65 times the first tier, for example 30 to 1950.
        /// </summary>
        public static readonly int PID_CASH_001_AMT = 30;
        public static readonly int PID_CASH_002_AMT = 66;
        public static readonly int PID_CASH_003_AMT = 165;
        public static readonly int PID_CASH_004_AMT = 360;
        public static readonly int PID_CASH_005_AMT = 750;
        public static readonly int PID_CASH_006_AMT = 1950;

        /// <summary>
        /// Each coin amount is the matching cash amount times 20/3: 30 gives 200, 165 gives 1100,
        /// and 1950 gives 13000.
        /// </summary>
        public static readonly int PID_COIN_001_AMT = 200;
        public static readonly int PID_COIN_002_AMT = 440;
        public static readonly int PID_COIN_003_AMT = 1100;
        public static readonly int PID_COIN_004_AMT = 2400;
        public static readonly int PID_COIN_005_AMT = 5000;
        public static readonly int PID_COIN_006_AMT = 13000;
        #endregion

        /// <summary>
        /// Store page addresses for leaving a review, one for iOS and one for Android.
        /// </summary>
        public static readonly string REVIEW_URL_IOS = "https://itunes.apple.com/app/idYOUR_APPLE_APP_ID";
        public static readonly string REVIEW_URL_AOS = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_NAME";

        /// <summary>
        /// Three social page addresses, with a separate field for the iOS China case.
        /// </summary>
        public static readonly string GOOD_URL_IOS_CHINA = "http://social.example/publisher-china";
        public static readonly string GOOD_URL_IOS = "https://social.example/publisher";
        public static readonly string GOOD_URL_ANDROID = "https://social.example/publisher";

        /// <summary>
        /// Reward tuning values. Because they are static readonly rather than const, readers fetch
        /// them from this class at runtime, so an edit reaches every reader without recompiling it.
        /// </summary>
        public static readonly int REWARD_COUNT_SHOP = 1;
        public static readonly int REWARD_COUNT_ATTENDANCE = 5;
        public static readonly int STAR_FOR_COIN_REWARD = 20;
        public static readonly int PERFECT_COUNT_FOR_REWARD = 10;

        /// <summary>
        /// Inclusive upper bounds for the theme and hard ranges in EnumUtil, which count upward by
        /// numeric value from paris and from hard_001. A ModeType added after rio or hard_011 stays
        /// out of those lists until these bounds move. Any number inside a range is included even
        /// if the enum names no member for it, since casting an int to ModeType always succeeds.
        /// </summary>
        public static readonly ModeType THEME_MODE_END = ModeType.rio;
        public static readonly ModeType HARD_MODE_END = ModeType.hard_011;
    }
}
