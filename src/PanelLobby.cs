/*
 * Lobby screen. Init binds five buttons, and each handler only logs its own name.
 * EventDelegate.Set replaces a button's existing delegates, so calling Init again does not stack
 * handlers.
 */
using UnityEngine;


public class PanelLobby : MonoBehaviour
{
	[SerializeField]
	private UIButton	btnPlay;

	[SerializeField]
	private UIButton	btnAchievement;

	[SerializeField]
	private UIButton	btnSettings;

	[SerializeField]
	private UIButton	btnShop;

	[SerializeField]
	private UIButton	btnReview;

	public void Init()
	{
		EventDelegate.Set(btnPlay.onClick, OnClick_Play);
		EventDelegate.Set(btnAchievement.onClick, OnClick_Achievement);
		EventDelegate.Set(btnSettings.onClick, OnClick_Settings);
		EventDelegate.Set(btnShop.onClick, OnClick_Shop);
		EventDelegate.Set(btnReview.onClick, OnClick_Review);
	}

	#region event handler
	private void OnClick_Play()
	{
		LogWrapper.Log("OnClick_Play");
	}

	private void OnClick_Achievement()
	{
		LogWrapper.Log("OnClick_Achievement");
	}

	private void OnClick_Settings()
	{
		LogWrapper.Log("OnClick_Settings");
	}

	private void OnClick_Shop()
	{
		LogWrapper.Log("OnClick_Shop");
	}

	private void OnClick_Review()
	{
		LogWrapper.Log("OnClick_Review");
	}
	#endregion event handler
}
