/*
 * Device helpers: a random identifier kept in PlayerPrefs, an advertising identifier that falls
 * back to it, a cached reading of country, language and time zone through Java's Locale, clipboard
 * writing on Android, and a mapping of the running platform to a code string. Both identifiers
 * live under PlayerPrefs keys, so they survive restarts until PlayerPrefs is cleared.
 * RequestAdvertisingIdentifier may call GetUniqueIdentifier, which stores its own key first.
 */
using System;
using UnityEngine;

public class UnityUtil
{
    /// <summary>
    /// Empty means not yet read; one CheckLocale call fills all three fields.
    /// </summary>
    private static string countryCode = string.Empty;
    private static string languageCode = string.Empty;
    private static string timeZoneId = string.Empty;

    public static string GetUniqueIdentifier()
    {
        // After the first call the stored value is returned, so the id stays fixed as long as
        // PlayerPrefs keeps it.
        if (PlayerPrefs.HasKey("_U5_"))
            return PlayerPrefs.GetString("_U5_");

        string md5 = string.Empty;
        byte[] tempBuffer = new byte[16];
        for (int i = 0; i < 16; i++)
        {
            tempBuffer[i] = (byte)UnityEngine.Random.Range(0, 255);
            // "X" prints values under 16 as a single digit, so PadLeft keeps two characters per
            // byte: 10 becomes "0A". Sixteen bytes give 32 hex characters.
            md5 += tempBuffer[i].ToString("X").PadLeft(2, '0');
        }

        // The hex string, a new GUID, the device model and the device name are joined and passed
        // through ConvertUtil.MD5.
        md5 = ConvertUtil.MD5(md5 + Guid.NewGuid().ToString() + SystemInfo.deviceModel + SystemInfo.deviceName);

        PlayerPrefs.SetString("_U5_", md5);
        return md5;
    }

    public static bool IsChina()
    {
        string code = GetCountryCode();
        // Both two- and three-letter forms are accepted; CheckLocale upper-cases the country, so
        // the upper-case comparison matches.
        return ("CHN" == code || "CN" == code);
    }

    public static string GetCountryCode(bool _recheck = false)
    {
        if (countryCode == string.Empty || _recheck)
        {
            CheckLocale();
        }

        return countryCode;
    }

    public static string GetLanguageCode(bool _recheck = false)
    {
        if (languageCode == string.Empty || _recheck)
        {
            CheckLocale();
        }

        return languageCode;
    }

    public static string GetTimeZoneId(bool _recheck = false)
    {
        if (timeZoneId == string.Empty || _recheck)
        {
            CheckLocale();
        }

        return timeZoneId;
    }

    public static void SetClipboard(string _text)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        // The clipboard is set on the Android UI thread, so this method can return before the text
        // is in place; the lambda captures activity and _text.
        activity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            // get the clipboard service
            AndroidJavaObject clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");

            // get the ClipData class through the JNI
            AndroidJavaClass clipDataClass = new AndroidJavaClass("android.content.ClipData");

            // create a plain text ClipData holding the given text
            AndroidJavaObject clipData = clipDataClass.CallStatic<AndroidJavaObject>("newPlainText", "simple text", _text);

            // set the ClipBoard 
            clipboard.Call("setPrimaryClip", clipData);
        }));
    }

    public static string GetDeviceType()
    {
        // Platforms the switch does not list keep "99", and several platforms share a code, such
        // as both editors with "0".
        string sdkName = "99";

        RuntimePlatform platform = Application.platform;
        switch (platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
                sdkName = "0"; break;
            case RuntimePlatform.IPhonePlayer:
                sdkName = "1"; break;
            case RuntimePlatform.Android:
                sdkName = "2"; break;
            case RuntimePlatform.TizenPlayer:
                sdkName = "3"; break;
            case RuntimePlatform.WindowsPlayer:
                sdkName = "4"; break;
            case RuntimePlatform.OSXPlayer:
                sdkName = "6"; break;
            case RuntimePlatform.LinuxPlayer:
                sdkName = "8"; break;
            case RuntimePlatform.WP8Player:
                sdkName = "10"; break;
            case RuntimePlatform.PS3:
            case RuntimePlatform.PSP2:
            case RuntimePlatform.PS4:
                sdkName = "11"; break;
            case RuntimePlatform.XBOX360:
            case RuntimePlatform.XboxOne:
                sdkName = "12"; break;
            case RuntimePlatform.WiiU:
                sdkName = "13"; break;
            case RuntimePlatform.WebGLPlayer:
                sdkName = "14"; break;
            case RuntimePlatform.tvOS:
                sdkName = "15"; break;
            case RuntimePlatform.WSAPlayerX86:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerARM:
                sdkName = "16"; break;
            case RuntimePlatform.SamsungTVPlayer:
                sdkName = "17"; break;
        }

        return sdkName;
    }

    private static void CheckLocale()
    {
        using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject locale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
            {
                countryCode = locale.Call<string>("getCountry");
                languageCode = locale.Call<string>("getLanguage");

                // Underscores become hyphens and case is lowered before matching. For example,
                // "zh_Hans" becomes "zh-hans" and maps to "zh-cn". getLanguage gives Chinese
                // bare, so its country is added: "zh" in TW is matched as "zh-tw". Chinese of
                // any other or no country maps to "zh-cn".
                countryCode = countryCode.ToUpper();
                languageCode = languageCode.ToLower().Replace('_', '-');
                if (languageCode == "zh")
                {
                    languageCode += "-" + countryCode.ToLower();
                }
                if (languageCode == "zh-rcn" || languageCode == "zh-hans" || languageCode == "zh-hans-cn" || languageCode == "zh-hans-hk" || languageCode == "zh-hans-mo" || languageCode == "zh-hans-sg" || languageCode == "zh-cn" || languageCode == "zh-sg")
                {
                    languageCode = "zh-cn";
                }
                if (languageCode == "zh-ttw" || languageCode == "zh-hant" || languageCode == "zh-hant-hk" || languageCode == "zh-hant-tw" || languageCode == "zh-hant-mo" || languageCode == "zh-hk" || languageCode == "zh-tw" || languageCode == "zh-mo")
                {
                    languageCode = "zh-tw";
                }
                if (languageCode.StartsWith("zh-") && languageCode != "zh-tw")
                {
                    languageCode = "zh-cn";
                }
            }
        }

        // A failed time-zone read leaves the id empty, so GetTimeZoneId queries again next time;
        // errors from the locale block above are not caught.
        try
        {
            using (AndroidJavaObject calendar = new AndroidJavaObject("java.util.GregorianCalendar"))
            using (AndroidJavaObject timeZone = calendar.Call<AndroidJavaObject>("getTimeZone"))
            {
                timeZoneId = timeZone.Call<string>("getID");
            }
        }
        catch (Exception)
        {
            timeZoneId = string.Empty;
        }
    }

    public static string GetAdvertisingIdentifier()
    {
        // Returns only the stored value, which is empty until RequestAdvertisingIdentifier has
        // saved one; this method never starts a request.
        return PlayerPrefs.GetString("_ADID_", string.Empty);
    }

    public static void RequestAdvertisingIdentifier(Action<string> callback)
    {
        if (PlayerPrefs.HasKey("_ADID_"))
        {
            // A cached id is delivered synchronously, before this method returns.
            callback(PlayerPrefs.GetString("_ADID_"));
        }
        else
        {
            bool advertisingIdfaAvailable = Application.RequestAdvertisingIdentifierAsync(
                (string advertisingId, bool trackingEnabled, string error) =>
                {
                    // With tracking disabled, the reported id is replaced by the generated
                    // identifier; either way the value is stored, so later requests take the
                    // cached path.
                    string adid = trackingEnabled ? advertisingId : UnityUtil.GetUniqueIdentifier();
                    PlayerPrefs.SetString("_ADID_", adid);
                    callback(adid);
                }
            );

            // A false return means the request was not started, so the generated identifier is
            // stored and delivered at once.
            if (!advertisingIdfaAvailable)
            {
                string adid = UnityUtil.GetUniqueIdentifier();
                PlayerPrefs.SetString("_ADID_", adid);
                callback(adid);
            }
        }
    }
}
