/*
 * Confirms that a stage mode was obtained. Set picks the title from whether the mode is a theme,
 * shows its plate sprite and name, and adds the stage type to UserStorage. Calling Set is what
 * grants the mode.
 */
using Qualetro;
using UnityEngine;


public class PanelModePurchaseConfirm : PopupBase
{
	[SerializeField]
	private UIButton		btnClose;

	[SerializeField]
	private UISprite		imgTheme;

	[SerializeField]
	private UILabel		lblCondition;

	[SerializeField]
	private UILabel		lblTitle;

	private readonly string	TITLE_THEME	= "PS_UI_0101";
	private readonly string	TITLE_HARD	= "PS_UI_0145";

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_Close);
	}

	public void Set(ModeType _stageType)
	{
		SetTitle(_stageType);

		imgTheme.spriteName = GameManager.instance.GetSpriteName_Plate(_stageType);
		lblCondition.text	= GameManager.instance.GetModeName(_stageType);

		UserStorage.AddStageType(_stageType);
	}

	private void SetTitle(ModeType _stageType)
	{
		// The initial key is always overwritten by one of the branches.
		string	key	= TITLE_THEME;

		if (EnumUtil.IsTheme(_stageType))
		{
			key	= TITLE_THEME;
		}
		else
		{
			key	= TITLE_HARD;
		}

		lblTitle.text	= Localization.Get(key);
	}

	#region --- event handler ---
	private void OnClick_Close()
	{
		GameManager.instance.ClosePopupWithoutTween(popupType);
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
