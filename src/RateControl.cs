using UnityEngine;
using Qualetro;

/// <summary>
/// Opens this game's store page so the player can leave a review.
/// </summary>
public class RateControl : SingletonMB<RateControl>
{
    /// <summary>
    /// _force opens the page whatever the prompt rules say. No rule is set up in this game, so a
    /// call without it opens nothing.
    /// </summary>
    public void ShowPrompt(bool _force)
    {
        if (!_force)
        {
            return;
        }
        Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? Constants.REVIEW_URL_IOS : Constants.REVIEW_URL_AOS);
    }
}
