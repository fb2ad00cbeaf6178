/*
 * Menu popup whose rank and achievement buttons open the social leaderboard and achievements
 * views. The popup itself stays open during these, and only the close button closes it.
 */
using Qualetro;
using UnityEngine;

public class PanelSelectRankAchieve : PopupBase
{
    [SerializeField]
    private UIButton btnClose;

    [SerializeField]
    private UIButton btnRank;

    [SerializeField]
    private UIButton btnAchieve;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        EventDelegate.Set(btnRank.onClick, OnClick_Rank);
        EventDelegate.Set(btnAchieve.onClick, OnClick_Achieve);
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(this.popupType);
    }

    private void OnClick_Rank()
    {
        SingletonMB<SocialControl>.instance.ShowLeaderboard(null);
    }

    private void OnClick_Achieve()
    {
        SingletonMB<SocialControl>.instance.ShowAchievements(null);
    }
}
