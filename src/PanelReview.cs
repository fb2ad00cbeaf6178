/*
 * Review prompt popup. Yes shows the rating prompt and stores that the user agreed, while No only
 * closes and leaves UserStorage.Review untouched.
 */
using UnityEngine;
using Qualetro;

public class PanelReview : PopupBase
{
    [SerializeField]
    private UIButton btnYes;

    [SerializeField]
    private UIButton btnNo;

	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(this.btnYes.onClick, this.OnClick_Yes);
		EventDelegate.Set(this.btnNo.onClick, this.OnClick_No);
	}

    private void ClosePanel()
    {
        GameManager.instance.ClosePopupWithoutTween(PopupType.Review);
    }	
	private void OnClick_Yes()
	{
        SingletonMB<RateControl>.instance.ShowPrompt(true);
        UserStorage.Review = true;

		this.ClosePanel();
	}

	private void OnClick_No()
	{
		this.ClosePanel();
	}

}
