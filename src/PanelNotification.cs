/*
 * Yes/no popup whose answer goes to the callback given in Set. Opening it records in UserStorage
 * that the panel was shown. Each button closes the popup first and then passes true or false to
 * the callback, so Set must come before either button is pressed.
 */
using UnityEngine;
using Qualetro;


public class PanelNotification : PopupBase
{
	[SerializeField]
	private UIButton	btnNo;
	
	[SerializeField]
	private UIButton	btnYes;

	private System.Action<bool>	onClose;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnNo.onClick, OnClick_No);
		EventDelegate.Set(btnYes.onClick, OnClick_Yes);
	}

	public override void Open(System.Action _onFinishOpening, System.Action _onClose)
	{
		base.Open(_onFinishOpening, _onClose);

		UserStorage.ShowNotificationPanel	= true;
	}

	public void Set(System.Action<bool> _onClose)
	{
		onClose	= _onClose;
	}

	#region --- event handler ---
	private void OnClick_No()
	{
		GameManager.instance.ClosePopupWithoutTween(popupType);
		onClose(false);
	}

	private void OnClick_Yes()
	{
		GameManager.instance.ClosePopupWithoutTween(popupType);
		onClose(true);
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
