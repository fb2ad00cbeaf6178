/*
 * Applies one-time Unity quality and frame-rate settings for mobile, sets device-shape flags from
 * the screen's height-to-width ratio, and points the header and body UI fonts at a replacement set
 * chosen by language. InitUnitySetting guards the settings so only its first call does any work,
 * while SetupFonts can be called again to swap the fonts.
 */
using System.Security.Cryptography;
using Qualetro;

public static class G
{
    public static bool isInited = false;
    public static bool isPaused = false;
    public static bool isIphoneX = false;
    public static bool isIpad = false;
    public static bool isGalaxyS8 = false;

    public static void InitUnitySetting()
    {
        // The flag is set before the helpers run, so a later call returns at once even if the
        // first one threw partway through.
        if (isInited)
        {
            return;
        }
        isInited = true;

        InitUnitySetting_Mobile();
        InitUnitySetting_Mobile_Android();
    }

    private static void InitUnitySetting_Mobile()
    {
        // With vSyncCount at 0, the targetFrameRate of 60 is what caps the frame rate.
        UnityEngine.QualitySettings.pixelLightCount = 0;
        UnityEngine.QualitySettings.anisotropicFiltering = UnityEngine.AnisotropicFiltering.Enable;
        UnityEngine.QualitySettings.antiAliasing = 0;
        UnityEngine.QualitySettings.shadowCascades = 0;
        UnityEngine.QualitySettings.shadowDistance = 15;
        UnityEngine.QualitySettings.vSyncCount = 0;
        UnityEngine.Application.targetFrameRate = 60;

        UnityEngine.RenderSettings.fog = false;
    }

    private static void InitUnitySetting_Mobile_iOS()
    {
        // The division is in floats: 2436 over 1125 is about 2.17 and sets isIphoneX, 2048 over
        // 1536 is about 1.33 and sets isIpad, and any landscape screen has a ratio under 1 and
        // also sets isIpad.
        float height = UnityEngine.Screen.height;
        float width = UnityEngine.Screen.width;
        isIphoneX = ((height / width) > 2f);
        isIpad = ((height / width) < 1.34f);
        // iPhone X --> ((height / width) > 2f)
    }

    private static void InitUnitySetting_Mobile_Android()
    {
        float height = UnityEngine.Screen.height;
        float width = UnityEngine.Screen.width;
        // 2960 over 1440 is about 2.06, which is above 2, so the flag is set; 1920 over 1080 is
        // about 1.78 and leaves it false.
        isGalaxyS8 = ((height / width) > 2f);

        int dpi = 0;
        int dpi_1080 = 1080;
        int dpi_720 = 720;

        if (UnityEngine.Screen.width > dpi_1080)
        {
            dpi = dpi_1080;
        }
        else if (UnityEngine.Screen.width > dpi_720 && UnityEngine.Screen.width <= dpi_1080)
        {
            dpi = dpi_720;
        }

        if (dpi > 0)
        {
        }
    }

    public static void SetupFonts(string _language)
    {
        UIFont header_font = null;
        UIFont normal_font = null;

        // If either prefab is missing from Resources, Load returns null and GetComponent throws
        // before any replacement is set.
        header_font = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/FontRef_Header").GetComponent<UIFont>();
        normal_font = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/FontRef_Normal").GetComponent<UIFont>();

        LogWrapper.Log(_language);
        // The matches are exact and case-sensitive, so codes such as KO or zh-CN reach the latin
        // set in the last branch.
        if (_language == "ko")
        {
            header_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Header_ko").GetComponent<UIFont>();
            normal_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Normal_ko").GetComponent<UIFont>();
        }
        else if (_language == "zh-cn" || _language == "zh-tw" || _language == "vi" || _language == "ru")
        {
            // Both Chinese codes, Vietnamese and Russian share this one font pair.
            header_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Header_no").GetComponent<UIFont>();
            normal_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Normal_no").GetComponent<UIFont>();
        }
        else if (_language == "ja")
        {
            header_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Header_ja").GetComponent<UIFont>();
            normal_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Normal_ja").GetComponent<UIFont>();
        }
        else if (_language == "th")
        {
            header_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Header_th").GetComponent<UIFont>();
            normal_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Normal_th").GetComponent<UIFont>();
        }
        else
        {
            header_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Header_latin").GetComponent<UIFont>();
            normal_font.replacement = UnityEngine.Resources.Load<UnityEngine.GameObject>("Fonts/Local/Font_Normal_latin").GetComponent<UIFont>();
        }
    }

    /// <summary>
    /// Starts true and is not changed anywhere in this class.
    /// </summary>
    public static bool isFirstLoaded = true;
}
