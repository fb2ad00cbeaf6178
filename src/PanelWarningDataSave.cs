/*
 * Asks the player to confirm a data save by listing old and new hint, star and coin counts. Set
 * fills the labels and keeps the callback. OK and cancel each close the popup before calling it
 * with true or false.
 */
using UnityEngine;
using Qualetro;

public class PanelWarningDataSave : PopupBase
{
    public class Data
    {
        public int oldHint;
        public int newHint;

        public int oldStars;
        public int newStars;

        public int oldCoins;
        public int newCoins;
    }

    [SerializeField]
    private UIButton btnOk;
    [SerializeField]
    private UIButton btnCancel;

    [SerializeField]
    private UILabel lblOldHint;
    [SerializeField]
    private UILabel lblNewHint;

    [SerializeField]
    private UILabel lblOldStars;
    [SerializeField]
    private UILabel lblNewStars;

    [SerializeField]
    private UILabel lblOldCoins;
    [SerializeField]
    private UILabel lblNewCoins;

    /// <summary>
    /// A no-op until Set runs, so pressing a button early just closes the popup.
    /// </summary>
    private System.Action<bool> onClickBtn = (bool _ok) => { };

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnOk.onClick, OnClick_Ok);
        EventDelegate.Set(btnCancel.onClick, OnClick_Cancel);
    }

    /// <summary>
    /// Every field of _data is read, so a null _data throws before the callback is replaced.
    /// </summary>
    public void Set(Data _data, System.Action<bool> _onClickBtn)
    {
        lblOldHint.text = _data.oldHint.ToString();
        lblNewHint.text = _data.newHint.ToString();

        lblOldStars.text = _data.oldStars.ToString();
        lblNewStars.text = _data.newStars.ToString();

        lblOldCoins.text = _data.oldCoins.ToString();
        lblNewCoins.text = _data.newCoins.ToString();

        onClickBtn = _onClickBtn;
    }

    void OnClick_Ok()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
        onClickBtn(true);
    }

    void OnClick_Cancel()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
        onClickBtn(false);
    }
}
