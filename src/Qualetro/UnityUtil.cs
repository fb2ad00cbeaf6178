namespace Qualetro
{
    using UnityEngine;

    public sealed class UnityUtil
    {
        /// <summary>
        /// Reads the static currentActivity field of Unity's player class; the class handle is
        /// disposed here, while the returned activity belongs to the caller to dispose.
        /// </summary>
        public static AndroidJavaObject GetCurrentActivity()
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        /// <summary>
        /// With no activity, a temporary one is fetched and disposed after the call; a passed
        /// activity is only used, and disposing it is left to the caller.
        /// </summary>
        public static AndroidJavaObject GetPackageManager(AndroidJavaObject activity = null)
        {
            if (activity == null)
            {
                using (AndroidJavaObject currentActivity = GetCurrentActivity())
                {
                    return currentActivity.Call<AndroidJavaObject>("getPackageManager");
                }
            }
            else
            {
                return activity.Call<AndroidJavaObject>("getPackageManager");
            }
        }

        /// <summary>
        /// Follows the same ownership rule as GetPackageManager: only an activity fetched here is
        /// disposed here.
        /// </summary>
        public static AndroidJavaObject GetApplicationContext(AndroidJavaObject activity = null)
        {
            if (activity == null)
            {
                using (AndroidJavaObject currentActivity = GetCurrentActivity())
                {
                    return currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                }
            }
            else
            {
                return activity.Call<AndroidJavaObject>("getApplicationContext");
            }
        }

        /// <summary>
        /// The name comes from the application context, which is disposed in both branches before
        /// the string is returned.
        /// </summary>
        public static string GetPackageName(AndroidJavaObject activity = null)
        {
            if (activity == null)
            {
                using (AndroidJavaObject context = GetApplicationContext())
                {
                    return context.Call<string>("getPackageName");
                }
            }
            else
            {
                using (AndroidJavaObject context = GetApplicationContext(activity))
                {
                    return context.Call<string>("getPackageName");
                }
            }
        }

        /// <summary>
        /// An empty string marks a value not yet read; CheckLocale fills country, language and time
        /// zone together, so the first read of any one caches all three.
        /// </summary>
        private static string countryCode = string.Empty;
        private static string languageCode = string.Empty;
        private static string currencyCode = string.Empty;
        private static string timeZoneId = string.Empty;

        /// <summary>
        /// If the device reports an empty country, the cache stays empty and every call queries the
        /// locale again.
        /// </summary>
        public static string GetCountryCode(bool recheck = false)
        {
            if (countryCode == string.Empty || recheck == true)
            {
                CheckLocale();
            }

            return countryCode;
        }

        public static string GetLanguageCode(bool recheck = false)
        {
            if (languageCode == string.Empty || recheck == true)
            {
                CheckLocale();
            }

            return languageCode;
        }

        /// <summary>
        /// Returns only what SetCurrencyCode last stored, or an empty string before that; recheck
        /// is not used.
        /// </summary>
        public static string GetCurrencyCode(bool recheck = false)
        {
            return currencyCode;
        }

        public static string GetTimeZoneId(bool recheck = false)
        {
            if (timeZoneId == string.Empty || recheck == true)
            {
                CheckLocale();
            }

            return timeZoneId;
        }

        public static void SetCurrencyCode(string currencyCode)
        {
            UnityUtil.currencyCode = currencyCode;
        }

        /// <summary>
        /// Locale errors are not caught and reach the caller, while a failed time-zone read is
        /// turned into an empty id.
        /// </summary>
        private static void CheckLocale()
        {
            using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
            {
                using (AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
                {
                    countryCode = locale.Call<string>("getCountry");
                    languageCode = locale.Call<string>("getLanguage");

                    // The country is upper-cased and the language lower-cased with underscores
                    // turned into hyphens, so "zh_HANS" is matched as "zh-hans".
                    countryCode = countryCode.ToUpper();
                    languageCode = languageCode.ToLower().Replace('_', '-');
                    // getLanguage gives Chinese bare, so its country is added: "zh" in TW is
                    // matched as "zh-tw". Chinese of any other or no country maps to "zh-cn".
                    if (languageCode == "zh")
                    {
                        languageCode += "-" + countryCode.ToLower();
                    }
                    if (
                        languageCode == "zh-rcn" ||
                        languageCode == "zh-hans" ||
                        languageCode == "zh-hans-cn" ||
                        languageCode == "zh-hans-hk" ||
                        languageCode == "zh-hans-mo" ||
                        languageCode == "zh-hans-sg" ||
                        languageCode == "zh-cn" ||
                        languageCode == "zh-sg")
                    {
                        languageCode = "zh-cn";
                    }
                    if (
                        languageCode == "zh-ttw" ||
                        languageCode == "zh-hant" ||
                        languageCode == "zh-hant-hk" ||
                        languageCode == "zh-hant-tw" ||
                        languageCode == "zh-hant-mo" ||
                        languageCode == "zh-hk" ||
                        languageCode == "zh-tw" ||
                        languageCode == "zh-mo")
                    {
                        languageCode = "zh-tw";
                    }
                    // This check runs last so tags already mapped to "zh-tw" keep that value;
                    // every other tag starting with "zh-" falls to "zh-cn". For example, an empty
                    // country turns "zh" into "zh-", which lands here.
                    if (languageCode.StartsWith("zh-") && languageCode != "zh-tw")
                    {
                        languageCode = "zh-cn";
                    }
                }
            }

            try
            {
                using (AndroidJavaObject calendar = new AndroidJavaObject("java.util.GregorianCalendar"))
                using (AndroidJavaObject timeZone = calendar.Call<AndroidJavaObject>("getTimeZone"))
                {
                    timeZoneId = timeZone.Call<string>("getID");
                }
            }
            catch (System.Exception)
            {
                // An empty id leaves the cache unset, so the next GetTimeZoneId call tries again.
                timeZoneId = string.Empty;
            }
        }

        public static void OpenMarket(string bundleID)
        {
            Application.OpenURL(GetMarketURL(bundleID));
        }


        public static void OpenMarket()
        {
            Application.OpenURL(GetMarketURL(GetApplicationID()));
        }

        public static void OpenMarketForReview()
        {
            Application.OpenURL(GetMarketReviewURL(GetApplicationID()));
        }

        /// <summary>
        /// Returns true only when the package has a launch intent; a null intent, or any exception
        /// from that call, gives false. Errors while getting the package manager happen outside the
        /// try and propagate.
        /// </summary>
        public static bool IsInstalled(string bundleID)
        {
            using (AndroidJavaObject packageManager = GetPackageManager())
            {
                try
                {
                    using (AndroidJavaObject intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID))
                    {
                        return (intent != null);
                    }
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        public static string GetMarketURL(string bundleID)
        {
            // The id is URL-escaped before it is appended, so characters that would break the
            // query string are percent-encoded.
            return "market://details?id=" + WWW.EscapeURL(bundleID);
        }

        public static string GetMarketReviewURL(string bundleID)
        {
            // Builds the same details URL as GetMarketURL.
            return "market://details?id=" + WWW.EscapeURL(bundleID);
        }

        public static string GetApplicationID()
        {
            return GetPackageName();
        }

        /// <summary>
        /// One activity serves both the package manager and the package name. The ApplicationInfo
        /// is fetched with flags 0, and its label, a CharSequence, is turned into a string with
        /// toString.
        /// </summary>
        public static string GetApplicationName()
        {
            using (AndroidJavaObject currentActivity = GetCurrentActivity())
            {
                using (AndroidJavaObject pm = GetPackageManager(currentActivity))
                {
                    using (AndroidJavaObject ai = pm.Call<AndroidJavaObject>("getApplicationInfo", GetPackageName(currentActivity), 0))
                    {
                        using (AndroidJavaObject label = pm.Call<AndroidJavaObject>("getApplicationLabel", ai))
                        {
                            return label.Call<string>("toString");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the versionName field of this package's PackageInfo, fetched with flags 0.
        /// </summary>
        public static string GetApplicationVersion()
        {
            using (AndroidJavaObject currentActivity = GetCurrentActivity())
            {
                using (AndroidJavaObject pm = GetPackageManager(currentActivity))
                {
                    using (AndroidJavaObject pi = pm.Call<AndroidJavaObject>("getPackageInfo", GetPackageName(currentActivity), 0))
                    {
                        return pi.Get<string>("versionName");
                    }
                }
            }
        }
    }
}
