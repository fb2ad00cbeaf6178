/*
 * Defers cross-promotion display requests until their matching static load flag turns true. Each
 * Show method either calls the serialized plugin at once or starts a per-frame polling coroutine.
 * When the flag flips, the coroutine clears its handle and calls the same Show method again, which
 * then takes the direct path. The flags are static and are set outside this class.
 */
using UnityEngine;

public class CrossPromoteControl : MonoBehaviour
{
    [SerializeField] private ZplayPromoSdkPlugin promoAndroid = null;

    /// <summary>
    /// Static, so every instance and every polling coroutine read the same readiness state; each
    /// stays false until something else sets it.
    /// </summary>
    public static bool loadIconAndTitle = false;
    public static bool loadVideo = false;
    public static bool loadInterstitial = false;

    static bool init = false;

    Coroutine loadInterstitialChecker;
    Coroutine loadIconAndTitleChecker;
    Coroutine loadVideoChecker;

    /// <summary>
    /// Starts at (27, 250) and is replaced by SetVideoPosition.
    /// </summary>
    Vector2 videoPos = new Vector2(27, 250);

    public void Init()
    {
        if (init)
            return;

        init = true;
    }

    public void ShowInterstitial()
    {
        // A repeated call while still unloaded stops the previous checker first, so at most one
        // waiting coroutine per kind exists and the display happens only once when loading
        // finishes.
        if (loadInterstitial == false)
        {
            if (loadInterstitialChecker != null)
                StopCoroutine(loadInterstitialChecker);

            loadInterstitialChecker = StartCoroutine(CheckLoadInterstitial());
            return;
        }
        promoAndroid.ShowInterstitial();
    }

    public void ShowIconAndTitle()
    {
        if (loadIconAndTitle == false)
        {
            if (loadIconAndTitleChecker != null)
                StopCoroutine(loadIconAndTitleChecker);

            loadIconAndTitleChecker = StartCoroutine(CheckLoadIconAndTitle());
            return;
        }
        promoAndroid.ShowIconTitle();
    }

    public void HideIconAndTitle()
    {
        promoAndroid.RemoveIconTitle();
    }

    public void ShowVideo()
    {
        if (loadVideo == false)
        {
            if (loadVideoChecker != null)
                StopCoroutine(loadVideoChecker);

            loadVideoChecker = StartCoroutine(CheckLoadVideo());
            return;
        }
    }

    public void SetVideoPosition(Vector2 _pos)
    {
        videoPos = _pos;
    }

    public void HideVideo()
    {
        LogWrapper.Log("[zq] Cross Promote - HideVideo");
    }

    System.Collections.IEnumerator CheckLoadInterstitial()
    {
        while (true)
        {
            if (loadInterstitial == true)
                break;

            yield return null;
        }

        // The handle is cleared before the re-call so ShowInterstitial does not try to stop this
        // already finishing coroutine; with the flag now true, the call goes straight to the
        // plugin.
        loadInterstitialChecker = null;

        ShowInterstitial();
    }

    System.Collections.IEnumerator CheckLoadIconAndTitle()
    {
        while (true)
        {
            if (loadIconAndTitle == true)
                break;

            yield return null;
        }

        loadIconAndTitleChecker = null;

        ShowIconAndTitle();
    }

    System.Collections.IEnumerator CheckLoadVideo()
    {
        while (true)
        {
            if (loadVideo == true)
                break;

            yield return null;
        }

        loadVideoChecker = null;

        ShowVideo();
    }
}
