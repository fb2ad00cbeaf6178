/*
 * Shows progress toward a reward for reaching a target count of perfect results within a time
 * window kept in UserStorage. Open takes one of two paths: when the stored count equals the
 * target, it hides the close button and timer, animates the gauge to full, then enables the reward
 * button; otherwise it draws the gauge, shows the close button and starts a countdown that resets
 * the record when the window expires. Claiming opens a reward popup for 100 coins, clears the
 * record, then offers an ad for 200 more. Init must run before Open, since it wires the buttons
 * and caches the start position and the close target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;
using Qualetro.EventBusSystem;

public class PanelBank : PopupBase
{
	/// <summary>
	/// With act, Close flies and shrinks the panel toward the bank button; with noAct it finishes
	/// at once.
	/// </summary>
	public enum CloseMode{
		act,
		noAct,
	}

	[SerializeField] private UIButton btnClose = null;

	[SerializeField] private UIButton btnReward = null;
	[SerializeField] private GameObject rewardBtnOff = null;
	
	[SerializeField] private RewardAdButton btnAdReward = null;

	[SerializeField] private GameObject remainTimeRoot = null;

	[SerializeField] private UILabel lblRewardCondition = null;
	[SerializeField] private UILabel lblRemainTime = null;
	[SerializeField] private UILabel lblConditionState = null;
	[SerializeField] private UIProgressBar conditionBar = null;
	[SerializeField] private GameObject rewardActBG = null;
	[SerializeField] private GameObject backDrop = null;

	readonly Color GAUGE_COLOR_NORMAL = new Color(197.0f / 255, 45.0f / 255, 0, 1);
	readonly Color GAUGE_COLOR_FULL = new Color(0, 128.0f / 255, 0, 1);
	readonly int REWARD_COUNT = 100;
	readonly int AD_REWARD_COUNT = 200;

	/// <summary>
	/// Cached in Init and restored by OnEndCloseAct, so each Open starts where the panel was before
	/// the close flight moved it.
	/// </summary>
	Vector3 posOrigin = Vector3.zero;

	readonly float DURATION_CLOSE = 1.0f;

	/// <summary>
	/// Set only on the not-full path of Open, and kept so Close can stop the countdown.
	/// </summary>
	Coroutine remainTimer = null;

	Transform closeMoveTarget = null;

	CloseMode closeMode = CloseMode.act;

	static Action	onAfterPerformed;


	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);
		
		posOrigin = transform.position;

		EventDelegate.Set(btnClose.onClick, OnClick_Close);
		EventDelegate.Set(btnReward.onClick, OnClick_Reward);
		btnAdReward.Init(PuzzleRewardType.Coin, OnClick_AD);

		InitCloseMoveTarget();

		EventBus.Subscribe<GameEventType>(OnGameEvent);
	}

	public override void Open(Action _onFinishOpening, Action _onClose) {
		base.Open(_onFinishOpening, _onClose);

		// Reset on every Open, so a noAct set through SetCloseMode applies only to the current
		// showing.
		closeMode = CloseMode.act;

		SetRewardConditionDesc();
		
		HideAdBTN();
		rewardActBG.SetActive(false);
		backDrop.SetActive(true);

		// This is an equality test, so a count above the target takes the else branch:
		// SetPerfectGauge clamps the bar to full, but the reward button stays off.
		if(UserStorage.PerfectNumInTime == Constants.PERFECT_COUNT_FOR_REWARD) {
			UserStorage.BankRewardToReceive = true;
			
			HideCloseBTN();

			HideRemainTime();

			StartCoroutine(ActFullGauge(
				() => {
					SetStateRewardBTN(true);
					rewardActBG.SetActive(true);
				}
			));
		}
		else {
			SetStateRewardBTN(false);

			SetPerfectGauge();

			ShowCloseBTN();

			ShowRemainTime();

			remainTimer = StartCoroutine(CheckRemainTime());
		}
	}

	public override void Close(bool _tween) {
		
		if(remainTimer != null) {
			StopCoroutine(remainTimer);
			remainTimer = null;
		}

		if(CloseMode.noAct == closeMode)
		{
			OnEndCloseAct();
		}
		else 
		{
			GameManager.instance.CloseBlock();

			backDrop.SetActive(false);

			// iTween calls OnEndCloseAct by name when the move ends, so renaming that method stops
			// the close from finishing.
			iTween.MoveTo(gameObject, iTween.Hash(
				"name", "BankMoveTween"
				, "path", GetClosePath()
				, "time", DURATION_CLOSE
				, "oncompletetarget", gameObject
				, "oncomplete", "OnEndCloseAct"
			));

			iTween.ScaleTo(gameObject, iTween.Hash(
				"name", "BankScaleTween"
				, "scale", Vector3.zero
				, "time", DURATION_CLOSE
			));
		}
	}

	public void SetCloseMode(CloseMode _mode) {
		closeMode = _mode;
	}

	void InitCloseMoveTarget() {
		var _uiRoot = FindObjectOfType<UIRoot>().transform;
		var _bankBTN = _uiRoot.GetComponentInChildren<BankButton>(true);
		closeMoveTarget = _bankBTN.transform;
	}

	void SetRewardConditionDesc() {
		lblRewardCondition.text = string.Format(
			Localization.Get("PS_UI_0172")
			, Constants.PERFECT_COUNT_FOR_REWARD
		);
	}

	void StopAllTween() {

		iTween.StopByName("BankMoveTween");
		iTween.StopByName("BankScaleTween");
	}

	/// <summary>
	/// Runs base.Close, then puts position and scale back and stops both named tweens, so a
	/// leftover tween cannot move the panel after the reset.
	/// </summary>
	void OnEndCloseAct() {
		
		base.Close(false);

		transform.position = posOrigin;
		transform.localScale = Vector3.one;

		StopAllTween();
	}

	IEnumerator ActClose() {

		var _percent = 0.0f;
		var _path = GetClosePath();
		
		while(true) {
			iTween.PutOnPath(gameObject, _path, _percent);
			_percent += 0.1f;
			if(100.0f <= _percent) {
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Builds a two-point curve. The middle point is the midpoint between panel and target, pushed
	/// one unit along the flattened direction rotated 90° about z. Example: panel at (0,0) and
	/// button at (2,0) give direction (0,1), so the path is (1,1) then (2,0).
	/// </summary>
	Vector3[] GetClosePath() {
		var _uiPos = closeMoveTarget.position;
		_uiPos.z = 0;

		var _origin = transform.position;
		_origin.z = 0;

		var _forward = _uiPos - _origin;
		var _dir = (Quaternion.Euler(0, 0, 90) * _forward).normalized;

		var _midPos = (closeMoveTarget.position + transform.position) * 0.5f;
		var _middle = _midPos + _dir;

		var _list = new List<Vector3>();
		_list.Add(_middle);
		_list.Add(closeMoveTarget.position);

		return _list.ToArray();
	}

	/// <summary>
	/// Closing is allowed only while the close button is visible, so a full gauge with an unclaimed
	/// reward blocks closing.
	/// </summary>
	public override bool CanClose() {
		return btnClose.gameObject.activeSelf;
	}

	/// <summary>
	/// Starts one below the target and adds 0.01 per frame, so filling takes about 100 frames. The
	/// label shows target minus one until the final frame, when SetPerfectGauge writes the stored
	/// count and the full colour.
	/// </summary>
	IEnumerator ActFullGauge(Action _onEnd) {
		
		var _curValue = (float)Constants.PERFECT_COUNT_FOR_REWARD - 1;

		while(true) {
			
			SetConditionState((int)_curValue);

			conditionBar.value = _curValue / Constants.PERFECT_COUNT_FOR_REWARD;

			if(conditionBar.value >= 1.0f) {
				SetPerfectGauge();
				yield return new WaitForSeconds(0.1f);
				break;
			}
			_curValue += 0.01f;
			yield return null;
		}

		_onEnd();
	}

	/// <summary>
	/// Runs when the 100-coin reward popup closes, swapping the reward buttons for the ad button.
	/// </summary>
	void OnEnd_Reward() {
		HideAllRewardBTN();
		ShowAdBTN();
		ShowCloseBTN();
	}

	void ShowCloseBTN() {
		btnClose.gameObject.SetActive(true);
	}

	void HideCloseBTN() {
		btnClose.gameObject.SetActive(false);
	}

	void SetStateRewardBTN(bool _on) {
		btnReward.gameObject.SetActive(_on);
		rewardBtnOff.SetActive(!_on);
	}

	void HideAllRewardBTN() {
		btnReward.gameObject.SetActive(false);
		rewardBtnOff.SetActive(false);
	}

	void ShowAdBTN() {
		btnAdReward.gameObject.SetActive(true);
	}

	void HideAdBTN() {
		btnAdReward.gameObject.SetActive(false);
	}

	void ShowRemainTime() {
		remainTimeRoot.gameObject.SetActive(true);
	}

	void HideRemainTime() {
		remainTimeRoot.gameObject.SetActive(false);
	}

	void SetConditionState(int _curValue) {
		lblConditionState.text = string.Format("({0} / {1})", _curValue, Constants.PERFECT_COUNT_FOR_REWARD);
	}

	void SetPerfectGauge() {
		var _curValue = UserStorage.PerfectNumInTime;
		SetConditionState(_curValue);
		conditionBar.value = Mathf.Clamp((float)_curValue / Constants.PERFECT_COUNT_FOR_REWARD, 0, 1);

		var _gaugeColor = GAUGE_COLOR_NORMAL;
		if(1.0f <= conditionBar.value) {
			_gaugeColor = GAUGE_COLOR_FULL;
		}
		conditionBar.foregroundWidget.color = _gaugeColor;
	}

	/// <summary>
	/// Truncates to whole seconds, and returns -1 once the stored close date has passed.
	/// </summary>
	int GetRemainSec() {
		var _closeDate = Convert.ToDateTime(UserStorage.BankCloseDate);
		var _sec = (_closeDate - TimeUtil.Now).TotalSeconds;

		return 0.0f <= _sec ? (int)_sec : -1;
	}

	void ResetRecord() {
		UserStorage.BankRewardToReceive = false;
		UserStorage.ResetBankCloseDate();
		UserStorage.PerfectNumInTime = 0;
	}

	/// <summary>
	/// Adds a localized day prefix only when at least one whole day remains, then formats the rest
	/// of the seconds.
	/// </summary>
	string ConvertToTime(float _sec) {
		
		var _day = TimeUtil.GetDays(_sec);
		var _remain = _sec - TimeUtil.ConvertDayToSec(_day);

		var _dayBuf = string.Empty;
		if(0 < _day) {
			_dayBuf = string.Format("{0}{1} ", _day, Localization.Get("PS_UI_0176"));
		}

		return string.Format("{0}{1}", _dayBuf, TimeUtil.ConvertTime(_remain));
	}

	/// <summary>
	/// Refreshes every half second. On expiry it clears the record, which resets the close date,
	/// then redraws the gauge and reads the remaining time again.
	/// </summary>
	IEnumerator CheckRemainTime() {

		var _remainSec = 0.0f;
		
		while(true) {
			_remainSec = GetRemainSec();
			if(_remainSec < 0) {
				ResetRecord();
				SetPerfectGauge();
				_remainSec = GetRemainSec();
			}
			lblRemainTime.text = ConvertToTime(_remainSec);
			yield return new WaitForSeconds(0.5f);
		}
	}

	void OnClick_Close() {
		GameManager.instance.ClosePopupWithoutTween(popupType);
	}

	/// <summary>
	/// The record is cleared right after the popup opens, so reopening the bank does not show a
	/// full gauge again.
	/// </summary>
	void OnClick_Reward() {

		OpenPanel_Reward(REWARD_COUNT, OnEnd_Reward);
		ResetRecord();
	}

	void OnClick_AD(PuzzleRewardType _rewardType) {

		EventBus.Dispatch(GameEventType.CLICK_AD, "bank");
		SingletonMB<HeyzapControl>.instance.ShowRewardVideo(() =>
		{
			EventBus.Dispatch(GameEventType.AD_END, "bank");
			OpenPanel_Reward(AD_REWARD_COUNT, ()=>
			{
				
			});
			// The ad button hides only after the video callback fires, so it stays visible until
			// the ad finishes.
			HideAdBTN();
		});
	}

	void OpenPanel_Reward(int _rewardCount, Action _onClose) {
		
		var _panel = GameManager.instance.OpenPopup(
			PopupType.hintStageReward
			, () => {
				_onClose();
			}
		) as PanelHintStageReward;

		_panel.Set(PuzzleRewardType.Coin, _rewardCount, PanelHintStageReward.Mode.Bonus);
	}

	/// <summary>
	/// When the clear popup closes, the panel resets itself at once without the close animation;
	/// the parameter must be a PopupType for this cast.
	/// </summary>
	void OnGameEvent(GameEventType _e, object _param) {

		if(_e == GameEventType.ClosePanel) {
			if((PopupType)_param == PopupType.clear) {
				OnEndCloseAct();
			}
		}
	}
}
