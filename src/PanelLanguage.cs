/*
 * Lets the player choose a language. Each language button gets the shared click handler. A click
 * stores the language in UserStorage, sets up fonts for it and moves the selection mark onto that
 * button.
 */
using System.Collections.Generic;
using Qualetro;
using UnityEngine;


public class PanelLanguage : PopupBase
{
	[SerializeField]
	private UIButton			btnClose;

	[SerializeField]
	private List<LanguageButton>	btnLanguageList;

	[SerializeField]
	private Transform			selectMark;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_Close);
		InitLanguageButton();
	}

	private void InitLanguageButton()
	{
		for (int i = 0; i < btnLanguageList.Count; ++i)
		{
			btnLanguageList[i].Init(OnClick_Language);
		}

		UpdateSelectMark();
	}

	/// <summary>
	/// The mark becomes a child of the button whose GetLanguage equals the stored language, and a
	/// zero local position puts it on that button's origin.
	/// </summary>
	private void UpdateSelectMark()
	{
		LanguageButton	btn	= FindLanguageButton(UserStorage.Language);
		selectMark.transform.parent = btn.transform;
		selectMark.transform.localPosition = Vector3.zero;
	}

	private LanguageButton FindLanguageButton(string _language)
	{
		return btnLanguageList.Find((LanguageButton e) => e.GetLanguage() == _language);
	}

	#region --- event handler ---
	private void OnClick_Close()
	{
		GameManager.instance.ClosePopupWithoutTween(PopupType.language);
	}

	private void OnClick_Language(string _language)
	{
		UserStorage.Language	= _language;
		G.SetupFonts(_language);

		UpdateSelectMark();
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
