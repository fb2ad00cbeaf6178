/*
 * Player selection popup. Its scroll view is built once in Init, refilled on every Open and
 * cleared after every Close, and a label counts owned players.
 */
using System;
using Qualetro;
using UnityEngine;

public class PanelPlayerSelect : PopupBase
{
    [SerializeField]
    private PlayerScrollView playerScrollView;

    [SerializeField]
    private UIButton btnClose;

    [SerializeField]
    private UILabel lblNum;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        playerScrollView.Init();

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
    }

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);

        playerScrollView.SetDatas();
        SetPlayerNum();
    }

    public override void Close(bool _tween)
    {
        base.Close(_tween);

        playerScrollView.Clear();
    }

    private void SetPlayerNum()
    {
        int _ownPlayerNum = UserStorage.MyPlayers.Length;
        int _totalPlayerNum = GameManager.instance.GetPlayerIdListForSelectOrder().Count;

        // The total shown is one less than the ID list length; for example, 3 owned players and 10
        // IDs give "3 / 9".
        lblNum.text = string.Format("{0} / {1}", _ownPlayerNum, _totalPlayerNum - 1);
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(PopupType.playerSelect);
    }
}
