/*
 * Confirmation popup that only closes itself through GameManager when its close button is pressed,
 * naming its popup type directly.
 */
using UnityEngine;
using Qualetro;


public class PanelNoAdsPurchaseConfirm : PopupBase
{
	[SerializeField]
	private UIButton	btnClose;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_Close);
	}

	#region --- event handler ---
	private void OnClick_Close()
	{
		GameManager.instance.ClosePopupWithoutTween(PopupType.noAdsPurchaseConfirm);
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
