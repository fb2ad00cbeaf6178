/*
 * Announces a newly reached level. Set uses the ModeType's integer value as an index into both the
 * name keys and levelImages. It shows the matching image and fills the description template, read
 * once in Init, with the localized level name. Only values 0 to 4 have name keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Qualetro;

public class PanelLevelup : PopupBase
{
	[SerializeField]
	private UIButton	btnClose;

	[SerializeField]
	private UILabel		lblDesc;

	[SerializeField]
	private List<GameObject>	levelImages;

	private List<string>	levelNames;
	string	descFormat = string.Empty;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_OK);
		// Read once, so the template stays in the language that was active at Init.
		descFormat	= Localization.Get("PS_UI_0031");

		InitLevelNames();
	}

	public void Set(ModeType _level)
	{
		SetLevelName(_level);
		SetLevelImage(_level);
	}

	private void InitLevelNames()
	{
		string[] names	=
		{
			"PS_UI_0011",
			"PS_UI_0012",
			"PS_UI_0013",
			"PS_UI_0014",
			"PS_UI_0015",
		};

		levelNames = new List<string>(names);
	}

	private void SetLevelImage(ModeType _level)
	{
		for (int i = 0; i < levelImages.Count; ++i)
		{
			levelImages[i].SetActive(false);
		}

		levelImages[ConvertToIndex(_level)].SetActive(true);
	}

	private void SetLevelName(ModeType _level)
	{
		lblDesc.text	= string.Format(descFormat, Localization.Get(levelNames[ConvertToIndex(_level)]));
	}

	/// <summary>
	/// Both lists must follow ModeType order.
	/// </summary>
	private int ConvertToIndex(ModeType _level)
	{
		return (int)_level;
	}

	#region --- event handler ---
	private void OnClick_OK()
	{
		GameManager.instance.ClosePopupWithoutTween(popupType);
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
