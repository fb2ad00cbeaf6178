using UnityEngine;
using Qualetro;
using Qualetro.EventBusSystem;

/// <summary>
/// Keeps the bottom of the screen clear of the ad banner: while a banner shows, the bottom UI root
/// is raised by the banner's height.
/// </summary>
public class BannerCheck : MonoBehaviour
{
    [SerializeField]
    private Transform bottomRoot;

    /// <summary>
    /// In the units of the root's parent (NGUI virtual pixels).
    /// </summary>
    [SerializeField]
    private float bannerHeight = 100f;

    private Vector3 basePos;
    private bool bannerLoaded;

    public void Init()
    {
        basePos = bottomRoot.localPosition;
        EventBus.Subscribe<GameEventType>(OnGameEvent);
    }

    public void UpdateBannerPosition()
    {
        // A banner shows from its first load on, until ads are removed; only then is it hidden.
        bool showing = bannerLoaded && !UserStorage.NoAds;
        bottomRoot.localPosition = basePos + new Vector3(0f, showing ? bannerHeight : 0f, 0f);
    }

    private void OnGameEvent(GameEventType _e)
    {
        // GameManager, subscribed earlier, has already asked for the position on BannerLoaded,
        // before the flag below was set, so it is asked again here.
        if (_e == GameEventType.BannerLoaded || _e == GameEventType.ChangeNoAds)
        {
            bannerLoaded |= _e == GameEventType.BannerLoaded;
            UpdateBannerPosition();
        }
    }
}
