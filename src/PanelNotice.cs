/*
 * Message popup: Set puts the text in its label, and the close button closes it with the type
 * given at Init.
 */
using UnityEngine;
using Qualetro;


public class PanelNotice : PopupBase
{
	[SerializeField]
	private UIButton	btnClose;

	[SerializeField]
	private UILabel	lblMsg;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_Close);
	}

	public void Set(string _msg)
	{
		lblMsg.text	= _msg;
	}

	#region --- event handler ---
	private void OnClick_Close()
	{
		GameManager.instance.ClosePopupWithoutTween(popupType); 
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
