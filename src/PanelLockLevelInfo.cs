/*
 * Shows a locked level: its localized name, its image, the star count needed to open it and the
 * player's progress toward that count. The name keys are built in Init, so Set must come after
 * Init. The ModeType's integer value indexes both the keys and levelImages.
 */
using System.Collections.Generic;
using Qualetro;
using UnityEngine;

public class PanelLockLevelInfo : PopupBase
{
	[SerializeField]
	private UIButton		btnClose;

	[SerializeField]
	private UILabel		lblLevelName;

	[SerializeField]
	private UILabel		lblCondition;

	[SerializeField]
	private UILabel		lblConditionState;

	[SerializeField]
        private UIProgressBar	conditionBar;

	[SerializeField]
	private List<GameObject>	levelImages;

	private List<string>	levelNames;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_Close);

		InitLevelNames();
	}

	public void Set(ModeType _level)
	{
		SetLevelName(_level);
		SetLevelImage(_level);
		SetCondition(_level);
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

	private void SetLevelName(ModeType _level)
	{
		lblLevelName.text	= Localization.Get(levelNames[ConvertToIndex(_level)]);
	}

	private void SetLevelImage(ModeType _level)
	{
		for (int i = 0; i < levelImages.Count; ++i)
		{
			levelImages[i].SetActive(false);
		}

		levelImages[ConvertToIndex(_level)].SetActive(true);
	}

	/// <summary>
	/// With 30 stars needed and 12 held, the state reads "(12 / 30)" and the bar gets 0.4. The
	/// total comes from UserStorage.TotalStar, and the requirement comes from GameManager.
	/// </summary>
	private void SetCondition(ModeType _level)
	{
		int	starCount	= GameManager.instance.GetNeededStarCountForLevelOpen(_level);
		lblCondition.text	= string.Format(Localization.Get("PS_UI_0030"), starCount);

		int	curStarCount	= UserStorage.TotalStar;
		lblConditionState.text	= string.Format("({0} / {1})", curStarCount, starCount);

		conditionBar.value	= (float)curStarCount / starCount;
	}

	/// <summary>
	/// Both lists must follow ModeType order.
	/// </summary>
	private int ConvertToIndex(ModeType _level)
	{
		return (int)_level;
	}

	#region --- event handler ---
	private void OnClick_Close()
	{
		GameManager.instance.ClosePopupWithoutTween(popupType);
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
