/*
 * Grants a hint or coin reward and animates it into a counter. Set stores the type and amount,
 * writes the label, picks the gift box and mode panel, and adds the reward to UserStorage straight
 * away. Open shows step 0. When opening finishes, step 1 is shown and up to rewardList.Count icons
 * fly in one after another, 0.1 s apart. Each icon that arrives adds its share to the counter. A
 * timer started in the same step closes the popup, and CanClose always returns false. Init must
 * run before Open, and Set before opening finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;


public class PanelHintStageReward : PopupBase
{
	#region --- type ---
	/// <summary>
	/// The value is used as an index into modes: Bonus is 0 and Purchase is 1.
	/// </summary>
	public enum Mode
	{
		Bonus,
		Purchase,
	}

	/// <summary>
	/// The values equal the matching GiftBoxType values, so the cast in SetDailyReward picks the
	/// box: Step1 gives Bronze, which is 1.
	/// </summary>
	public enum DailyClearType
	{
		Step1 = GiftBoxType.Bronze,
		Step2 = GiftBoxType.Silver,
		AllClear = GiftBoxType.Gold,
	}

	public enum GiftBoxType
	{
		Normal,
		Bronze,
		Silver,
		Gold,
		Star,
	}
	#endregion --- type ---

	#region --- const ---
	private enum ActStep
	{
		Step_0,
		Step_1,
	}

	/// <summary>
	/// One flying icon. Its root has "Hint" and "Coin" children and at least two TweenPosition and
	/// two TweenScale components: in GetComponents order, the first of each is the entry and the
	/// second the exit.
	/// </summary>
	private class Reward
	{
		#region --- members ---
		private GameObject	root;
		private GameObject	hint;
		private GameObject	coin;

		private TweenPosition	tweenStart;
		private TweenPosition	tweenEnd;
		private TweenScale	tweenStartScale;
		private TweenScale	tweenEndScale;
		#endregion --- members ---

		#region --- methods ---
		public Reward(GameObject _root, Transform endTarget, EventDelegate.Callback _onActEnd)
		{
			root	= _root;

			hint	= _root.transform.Find("Hint").gameObject;
			hint.SetActive(false);

			coin	= _root.transform.Find("Coin").gameObject;
			coin.SetActive(false);

			var tweenPositions	= _root.GetComponents<TweenPosition>();
			tweenStart	= tweenPositions[0];
			tweenEnd	= tweenPositions[1];			

			var tweenScales	= _root.GetComponents<TweenScale>();
			tweenStartScale	= tweenScales[0];
			tweenEndScale	= tweenScales[1];

			// The entry grows from the parent's origin to the position the icon has at
			// construction, so that layout position is captured once here.
			tweenStart.from	= Vector3.zero;
			tweenStart.to	= _root.transform.localPosition;

			tweenStartScale.from = Vector3.zero;
			tweenStartScale.to   = Vector3.one;
			tweenStartScale.duration = tweenStart.duration;
			tweenStartScale.delay    = tweenStart.delay;

			tweenEnd.from	= tweenStart.to;
			tweenEnd.to	= endTarget.localPosition;			
			// The exit starts when the entry ends: an entry with delay 0.2 and duration 0.5 gives
			// an exit delay of 0.7.
			tweenEnd.delay	= tweenStart.duration + tweenStart.delay;

			tweenEndScale.from = Vector3.one;
			tweenEndScale.to   = Vector3.zero;
			tweenEndScale.duration = tweenEnd.duration;
			tweenEndScale.delay    = tweenEnd.delay;

			// The callback fires when the exit scale finishes, which is when the icon reaches
			// endTarget.
			tweenEndScale.SetOnFinished(_onActEnd);
		}

		/// <summary>
		/// Time from Play to arrival: an exit delay of 0.7 plus a duration of 0.4 gives 1.1 s.
		/// </summary>
		public float GetTweenEndingTime()
		{
			return tweenEnd.delay + tweenEnd.duration;
		}

		public void SetActive(bool _enabled)
		{
			root.SetActive(_enabled);
		}

		/// <summary>
		/// Only the child that matches the type is shown; any other type shows neither.
		/// </summary>
		public void Play(PuzzleRewardType _rewardType)
		{
			hint.SetActive(false);
			coin.SetActive(false);

			if (_rewardType == PuzzleRewardType.Hint)
			{
				hint.SetActive(true);
			}
			else if (_rewardType == PuzzleRewardType.Coin)
			{
				coin.SetActive(true);
			}

			// All four tweens restart at once, and their delays stagger them.
			tweenStart.ResetToBeginning();
			tweenStart.PlayForward();

			tweenStartScale.ResetToBeginning();
			tweenStartScale.PlayForward();

			tweenEnd.ResetToBeginning();
			tweenEnd.PlayForward();
		
			tweenEndScale.ResetToBeginning();
			tweenEndScale.PlayForward();

			// Set after every reset so the icon waits at the origin at zero scale, whatever the
			// exit tween resets left behind.
			root.transform.localPosition = tweenStart.from;
			root.transform.localScale    = tweenStartScale.from;
		}
		#endregion --- methods ---
	}
	#endregion --- const ---

	#region --- members ---
	/// <summary>
	/// One entry per rewardList object, in the same order, filled by Init.
	/// </summary>
	private List<Reward>	rewards	= new List<Reward>();

	[SerializeField]
	private NumberPlusActor hintNumActor;

	[SerializeField]
	private List<Animation>	actSteps;

	[SerializeField]
	private Transform		rewardEndTarget;

	[SerializeField]
	private List<GameObject>	rewardList;

	[SerializeField]
	private UILabel	lblRewardCount;

	[SerializeField]
	private List<GameObject>	modes;

	[SerializeField]
	private GameObject	rewardHint;
	[SerializeField]
	private GameObject	rewardCoin;
	[SerializeField]
	private GameObject	receiveBtnMarkHint;
	[SerializeField]
	private GameObject	receiveBtnMarkCoin;

	[SerializeField]
	private List<GameObject>	closedBoxes;
	[SerializeField]
	private List<GameObject>	openedBoxes;

	/// <summary>
	/// Part of rewardNum not yet added to the counter, and the share each arriving icon adds.
	/// </summary>
	private int			remainRewardNumForAct;
	private int			rewardNumPerIcon;

	private int			rewardNum;
	private PuzzleRewardType	rewardType;

	/// <summary>
	/// Gap between icon launches, also used as the delay of each counter increase.
	/// </summary>
	private readonly float TWEEN_DELAY	= 0.1f;
	/// <summary>
	/// Handle of the launch coroutine, kept so a second opening can stop the first run.
	/// </summary>
	private Coroutine		actCoroutine	= null;
	#endregion --- members ---

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		for (int i = 0; i < rewardList.Count; ++i)
		{
			rewards.Add(new Reward(rewardList[i], rewardEndTarget, OnRewardActEnd));
		}
	}

	public override bool CanClose()
	{
		return false;
	}

	public void Set(PuzzleRewardType _rewardType, int _rewardNum, Mode _mode)
	{
		Set(_rewardType, _rewardNum, _mode, GiftBoxType.Normal);
	}

	public void SetDailyReward(PuzzleRewardType _rewardType, int _rewardNum, DailyClearType _clearType)
	{
		Set(_rewardType, _rewardNum, Mode.Bonus, (GiftBoxType)_clearType);
	}

	/// <summary>
	/// rewardNum must be stored before SetMode, because SetMode credits it to UserStorage.
	/// </summary>
	public void Set(PuzzleRewardType _rewardType, int _rewardNum, Mode _mode, GiftBoxType _boxType)
	{
		rewardType	= _rewardType;
		rewardNum		= _rewardNum;
		
		lblRewardCount.text	= string.Format("+{0}", _rewardNum.ToString());

		SetGiftBox(_boxType);
		SetMode(rewardType, _mode);
	}

	/// <summary>
	/// The counter starts at the count held before the credit. With Hint at 3 and a reward of 5, it
	/// shows 3, storage becomes 8, and the arrivals add up to 5. Other types show nothing and
	/// credit nothing.
	/// </summary>
	private void SetMode(PuzzleRewardType _rewardType, Mode _mode)
	{
		hintNumActor.Init(GetCurItemCount(_rewardType));

		rewardHint.SetActive(false);
		rewardCoin.SetActive(false);
		receiveBtnMarkHint.SetActive(false);
		receiveBtnMarkCoin.SetActive(false);

		if (_rewardType == PuzzleRewardType.Hint)
		{
			rewardHint.SetActive(true);
			receiveBtnMarkHint.SetActive(true);

			UserStorage.Hint += rewardNum;
		}
		else if (_rewardType == PuzzleRewardType.Coin)
		{
			rewardCoin.SetActive(true);
			receiveBtnMarkCoin.SetActive(true);

			UserStorage.Coin += rewardNum;
		}

		for (int i = 0; i < modes.Count; ++i)
		{
			modes[i].SetActive(false);
		}

		modes[(int)_mode].SetActive(true);
	}

	/// <summary>
	/// Does nothing when there are no closed boxes. Otherwise openedBoxes needs at least as many
	/// entries, and both lists follow GiftBoxType order.
	/// </summary>
	private void SetGiftBox(GiftBoxType _boxType)
	{
		if (closedBoxes.Count == 0)
		{
			return;
		}

		for (int i = 0; i < closedBoxes.Count; ++i)
		{
			closedBoxes[i].SetActive(false);
			openedBoxes[i].SetActive(false);
		}

		closedBoxes[(int)_boxType].SetActive(true);
		openedBoxes[(int)_boxType].SetActive(true);
	}

	/// <summary>
	/// With 5 rewards over 3 icons the share is 2, so the arrivals add 2, 2 and 1.
	/// </summary>
	private void OnRewardActEnd()
	{
		int		plusNum	= Mathf.Min(remainRewardNumForAct, rewardNumPerIcon);
		hintNumActor.Plus(plusNum, TWEEN_DELAY, () => { });
		remainRewardNumForAct-=plusNum;
	}

	/// <summary>
	/// Step 0 is shown with its animation stopped until opening finishes.
	/// </summary>
	public override void Open(System.Action _onFinishOpening, System.Action _onClose)
	{
		base.Open(_onFinishOpening, _onClose);

		SetStep(ActStep.Step_0);
		actSteps[0].Stop();
	}

	protected override void OnFinishOpening()
	{
		base.OnFinishOpening();

		actSteps[0].Play();

		remainRewardNumForAct	= rewardNum;

		// Uses one icon per reward unit, capped by the icon count. A reward of 20 with 8 icons
		// gives a share of ceil(2.5) = 3, so the arrivals add 3, 3, 3, 3, 3, 3, 2 and 0.
		var	rewardActCount	= remainRewardNumForAct < rewardList.Count ? remainRewardNumForAct : rewardList.Count;

		rewardNumPerIcon	= (int)Mathf.Ceil(remainRewardNumForAct / (float)rewardActCount);

		SetClosingTimer(rewardActCount);
		SetStep(ActStep.Step_1);

		if (actCoroutine != null)
		{
			StopCoroutine(actCoroutine);
		}

		actCoroutine	= StartCoroutine(PlayRewardAct_Coroutine(rewardActCount));
	}

	/// <summary>
	/// Returns 0 for types other than Hint and Coin.
	/// </summary>
	private int GetCurItemCount(PuzzleRewardType _rewardType)
	{
		int	itemCount	= 0;

		if (_rewardType == PuzzleRewardType.Hint)
		{
			itemCount	= UserStorage.Hint;
		}
		else if (_rewardType == PuzzleRewardType.Coin)
		{
			itemCount	= UserStorage.Coin;
		}
		return	itemCount;
	}

	/// <summary>
	/// Icon i launches (i+1)×0.1 s after the start, and the first icon's tween time is used for all
	/// of them. For 5 icons that take 1.1 s each, the wait is 1.6 s plus 0.3 s, so the popup closes
	/// at 1.9 s.
	/// </summary>
	private void SetClosingTimer(int _rewardNumForAct)
	{
		float	time	= _rewardNumForAct * TWEEN_DELAY + rewards[0].GetTweenEndingTime();
		StartCoroutine(
			DoAfterDelay(
				time, 
				() =>
				{
					StartCoroutine(
						DoAfterDelay(
							0.3f, 
							() =>
							{
								GameManager.instance.ClosePopupWithoutTween(popupType);
						   	}
						)
					);	
				}
			)
		);	
	}

	/// <summary>
	/// Activates only the actSteps entry at the step's index.
	/// </summary>
	private void SetStep(ActStep _step)
	{
		for (int i = 0; i < actSteps.Count; ++i)
		{
			actSteps[i].gameObject.SetActive(false);
		}

		actSteps[(int)_step].gameObject.SetActive(true);
	}

	private IEnumerator PlayRewardAct_Coroutine(int _rewardActCount)
	{
		for (int i = 0; i < rewards.Count; ++i)
		{
			rewards[i].SetActive(false);
		}

		for (int i = 0; i < _rewardActCount; ++i)
		{
			// The wait comes before each launch, so even the first icon appears after 0.1 s.
			yield return new WaitForSeconds(TWEEN_DELAY);
			rewards[i].SetActive(true);
			rewards[i].Play(rewardType);

			AudioController.Play("SFX_UI_HintAppear");

			// The collect sound plays 0.4 s before the icon arrives.
			StartCoroutine(
				DoAfterDelay(
					rewards[i].GetTweenEndingTime() - 0.4f,
					()	=>
					{
						AudioController.Play("SFX_UI_HintCollect");
					}
				)
			);
		}

		actCoroutine = null;
	}

	private IEnumerator	DoAfterDelay(float _delay, System.Action _do)
	{
		yield return new WaitForSeconds(_delay);
		_do();
	}
	#endregion --- methods ---
}
