/*
 * Shows a spinning counter that lands on a random number of moves. Set computes the top spin value
 * and the real reward, then starts the spin and a 2 s timer. OnActEnd runs when the timer fires or
 * Skip is pressed. It stops both, shows the claim widget and the final value, and dispatches
 * MoveReward. CanClose is true only once the claim widget shows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;


public class PanelMoveReward : PopupBase
{
	[SerializeField]
	private UIButton	btnSkip;

	[SerializeField]
	private UIButton	btnClose;

	[SerializeField]
	private UILabel	lblRewardMoveCount;

	[SerializeField]
	private GameObject	widClaim;

	private int		rewardMoveCount;
	private	int		maxRewardMoveCount;
	private readonly float		ACT_DURATION		= 2f;
	private readonly float		MAX_REWARD_RATE	= 50f;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_Close);
		EventDelegate.Set(btnSkip.onClick, OnClick_Skip);
	}

	public override bool CanClose()
	{
		return widClaim.activeSelf;
	}

	public void Set(int _curMoveCount)
	{
		maxRewardMoveCount	= CalcMoveCount(_curMoveCount, MAX_REWARD_RATE);
		rewardMoveCount		= GetRewardMoveCount(_curMoveCount);

		btnSkip.gameObject.SetActive(true);
		widClaim.gameObject.SetActive(false);

		PlayAct();
	}

	/// <summary>
	/// The index returned by MathUtil.GetRandom, plus one, times ten gives the rate in percent.
	/// Index 2 gives 30%.
	/// </summary>
	private int GetRewardMoveCount(int _curMove)
	{
		int		index	= MathUtil.GetRandom(new List<int>() { 35, 30, 20, 10, 5 }, 0);
		float	rate	= (index + 1) * 10;

		Debug.LogFormat("Reward Rate: {0}", rate);

		return	CalcMoveCount(_curMove, rate);
	}

	/// <summary>
	/// 17 moves at 30% is 5.1, so 5. 25 moves at 10% is 2.5, which Mathf.Round takes to 2. Any
	/// result below 1 is raised to 1.
	/// </summary>
	private int CalcMoveCount(int _moveCount, float _rate)
	{
		int	count	= (int)Mathf.Round(_moveCount * _rate * 0.01f);
		return	Mathf.Max(1, count);
	}

	private void SetMoveCount(int _moveCount)
	{
		string	format	= "-{0}";

		// Zero is shown without a minus sign.
		if (_moveCount == 0)
		{
			format	= "{0}";
		}

		lblRewardMoveCount.text	= string.Format(format, _moveCount);
	}

	#region --- act ---
	private void PlayAct()
	{
		// Started by name so that OnActEnd can stop it by name.
		StartCoroutine("PlayAct_Coroutine");
		Invoke("OnActEnd", ACT_DURATION);
	}

	private IEnumerator PlayAct_Coroutine()
	{
		int	moveCount	= 0;

		while (true)
		{
			SetMoveCount(moveCount);
			AudioController.Play("SFX_SpinClick");

			yield return new WaitForSeconds(0.05f);

			++moveCount;

			// Wraps after going past the maximum, so the spin shows 0 through maxRewardMoveCount
			// inclusive.
			if (maxRewardMoveCount < moveCount)
			{
				moveCount	= 0;
			}
		}
	}

	private void SkipAct()
	{
		OnActEnd();
	}

	/// <summary>
	/// CancelInvoke drops the pending timer when Skip is pressed, so OnActEnd does not run a second
	/// time for the same spin.
	/// </summary>
	private void OnActEnd()
	{
		StopCoroutine("PlayAct_Coroutine");
		CancelInvoke("OnActEnd");

		AudioController.Play("SFX_SpinReward");

		btnSkip.gameObject.SetActive(false);
		widClaim.gameObject.SetActive(true);

		SetMoveCount(rewardMoveCount);

		//	보상 적용
		EventBusSystem.EventBus.Dispatch(GameEventType.MoveReward, rewardMoveCount);
	}
	#endregion --- act ---

	#region --- event handler ---
	private void OnClick_Close()
	{
		GameManager.instance.ClosePopupWithoutTween(popupType);
	}

	private void OnClick_Skip()
	{
		SkipAct();
	}
	#endregion --- event hander ---
	#endregion --- methods ---
}
