/*
 * Reward popup for a newly unlocked player. Set fills in the player's texture, eye sprites and
 * condition text, and records the player as rewarded. OK also makes that player current, and both
 * buttons close the popup.
 */
using Qualetro;
using UnityEngine;

public class PanelPlayerReward : PopupBase
{
    [SerializeField]
    private UIButton btnOK;

    [SerializeField]
    private UIButton btnClose;

    [SerializeField]
    private UITexture texture;

    [SerializeField]
    private UISprite imgEyeOpen;

    [SerializeField]
    private UISprite imgEyeClose;

    [SerializeField]
    private UILabel lblCondition;

    /// <summary>
    /// Stays -1 until Set is called, so OK before Set would store -1 as the current player.
    /// </summary>
    private int playerID = -1;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnOK.onClick, OnClick_OK);
        EventDelegate.Set(btnClose.onClick, OnClick_Close);
    }

    public void Set(int _playerID)
    {
        playerID = _playerID;
        texture.mainTexture = GameManager.instance.GetPlayerTexture(playerID);
        imgEyeOpen.spriteName = GameManager.instance.GetPlayerOpenEyeSpriteName(playerID);
        imgEyeClose.spriteName = GameManager.instance.GetPlayerCloseEyeSpriteName(playerID);

        // The reward is stored as soon as the panel is filled, so closing without pressing OK
        // still keeps the player as rewarded.
        UserStorage.AddRewardPlayer(playerID);
        lblCondition.text = GameManager.instance.GetPlayerRewardCondition(_playerID);
    }

    private void OnClick_OK()
    {
        UserStorage.CurPlayer = playerID;

        OnClick_Close();
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(PopupType.playerReward);
    }
}
