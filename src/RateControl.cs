using UnityEngine;
using Qualetro;

/// <summary>
/// Opens this game's store page so the player can leave a review.
/// </summary>
public class RateControl : SingletonMB<RateControl>
{
    /// <summary>
    /// _force asks past the prompt rules; no rule is set up in this game, so the page always opens.
    /// </summary>
    public void ShowPrompt(bool _force)
    {
        Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? Constants.REVIEW_URL_IOS : Constants.REVIEW_URL_AOS);
    }
}
