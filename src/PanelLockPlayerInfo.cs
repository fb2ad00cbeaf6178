/*
 * Shows a locked player character: portrait, unlock condition and progress. Coin-only players also
 * get a buy button and an ad button that pays coins. While the popup is open it listens for game
 * events and refreshes when the coin count changes. Buying closes it, opens the reward popup and
 * deducts the price. A finished ad opens the hint-stage reward popup with a random reward, and
 * this panel refreshes when that popup closes.
 */
using Qualetro.EventBusSystem;
using Qualetro;
using UnityEngine;


public class PanelLockPlayerInfo : PopupBase
{
	[SerializeField]
	private UIButton		btnClose;

	[SerializeField]
	private UIButton		btnBuyCancel;

	[SerializeField]
	private UIButton		btnBuy;

	[SerializeField]
	private UIButton		btnShop;

	[SerializeField]
	private GameObject	buyOff;

	[SerializeField]
	private UITexture		texture;

	[SerializeField]
	private UISprite		imgEyeClose;

	[SerializeField]
	private UILabel		lblCondition;

	[SerializeField]
	private UILabel		lblConditionState;

	[SerializeField]
        private UIProgressBar	conditionBar;

	[SerializeField]
	private GameObject	modeNormal;

	[SerializeField]
	private GameObject	modeCoin;

	[SerializeField]
	private RewardAdButton btnReward;

	[SerializeField]
	private UILabel		lblAdCount;

	/// <summary>
	/// The bar is orange-red until progress reaches 1, then green.
	/// </summary>
	private readonly Color	GAUGE_COLOR_NORMAL	= new Color(197f/255f, 45f/255f, 0f);
	private readonly Color	GAUGE_COLOR_FULL	= new Color(0f, 128f/255f, 0f);

	/// <summary>
	/// Stays -1 until Set is called; every handler reads it.
	/// </summary>
	private int	playerID	= -1;

	#region --- methods ---
	public override void Init(PopupType _popupType)
	{
		base.Init(_popupType);

		EventDelegate.Set(btnClose.onClick, OnClick_Close);
		EventDelegate.Set(btnBuyCancel.onClick, OnClick_Close);
		EventDelegate.Set(btnBuy.onClick, OnClick_Buy);
		EventDelegate.Set(btnShop.onClick, OnClick_Shop);

		btnReward.Init(PuzzleRewardType.Coin, OnClick_AD);
	}

	public override void Open(System.Action _onFinishOpening, System.Action _onClose)
	{
		base.Open(_onFinishOpening, _onClose);

		// The subscription made here is removed in Close, so events reach the panel only while it
		// is open.
		EventBus.Subscribe<GameEventType>(OnGameEvent);
	}

	public override void Close(bool _tween)
	{
		base.Close(_tween);

		EventBus.Unsubscribe<GameEventType>(OnGameEvent);
	}

	public void Set(int _playerID)
	{
		playerID = _playerID;

		texture.mainTexture	= GameManager.instance.GetPlayerTexture(_playerID);
		imgEyeClose.spriteName	= GameManager.instance.GetPlayerCloseEyeSpriteName(_playerID);

		SetMode(playerID);
		SetCondition(playerID);
		SetRewardButton(playerID);
	}

	/// <summary>
	/// Hidden for players that are not coin-only. A negative ad count is shown as 0, and the button
	/// appears only while at least one ad remains.
	/// </summary>
	private void SetRewardButton(int _playerID)
	{
		var getType	= GameManager.instance.GetPlayerGetType(_playerID);

		if (getType != PlayerGetType.onlyCoin)
		{
			btnReward.gameObject.SetActive(false);
			return;
		}

		int	adCount	= UserStorage.AdCountForCoin;

		if (adCount < 0)
		{
			adCount	= 0;
		}

		lblAdCount.text	= adCount.ToString();
		btnReward.gameObject.SetActive(0 < adCount);
	}

	/// <summary>
	/// With a price of 200 and 150 held, the state reads "(150 / 200)". The bar uses GameManager's
	/// rate and turns green at 1 or more.
	/// </summary>
	private void SetCondition(int _playerID)
	{
		lblCondition.text	= GameManager.instance.GetPlayerRewardCondition(_playerID);

		int	value	= GameManager.instance.GetPlayerGetValue(_playerID);
		int	curValue	= GameManager.instance.GetPlayerCurGetValue(_playerID);

		lblConditionState.text	= string.Format("({0} / {1})", curValue, value);
		conditionBar.value	= GameManager.instance.GetPlayerRewardProcessRate(_playerID);

		Color	color	= GAUGE_COLOR_NORMAL;

		if (1f <= conditionBar.value)
		{
			color	= GAUGE_COLOR_FULL;
		}

		conditionBar.foregroundWidget.color	= color;
	}

	/// <summary>
	/// For coin-only players, buying is enabled once the current value reaches the price. With 180
	/// held against 200, buyOff is shown instead of the buy button.
	/// </summary>
	private void SetMode(int _playerID)
	{
		bool	coinMode	= PlayerGetType.onlyCoin == GameManager.instance.GetPlayerGetType(_playerID);

		modeNormal.SetActive(!coinMode);
		modeCoin.SetActive(coinMode);

		if (coinMode == true)
		{
			int	value		= GameManager.instance.GetPlayerGetValue(_playerID);
			int	curValue	= GameManager.instance.GetPlayerCurGetValue(_playerID);
			bool	canBuy		= value <= curValue;

			btnBuy.gameObject.SetActive(canBuy);
			buyOff.SetActive(!canBuy);
		}
	}

	private void OnClick_Close()
	{
		GameManager.instance.ClosePopupWithoutTween(PopupType.lockPlayerInfo);
	}

	/// <summary>
	/// This popup closes first, and playerID still holds the player afterwards. The callback given
	/// to OpenPopup dispatches GetPlayerByCoin, and the price is taken from UserStorage once the
	/// reward panel is set.
	/// </summary>
	private void OnClick_Buy()
	{
		OnClick_Close();

		var	panel	= GameManager.instance.OpenPopup(PopupType.playerReward, () =>
		{
			EventBus.Dispatch(GameEventType.GetPlayerByCoin, playerID);
		}) as PanelPlayerReward;
		panel.Set(playerID);

		int	value	= GameManager.instance.GetPlayerGetValue(playerID);
		UserStorage.Coin	-= value;
	}

	private void OnClick_Shop()
	{
		var	panel	= GameManager.instance.OpenPopup(PopupType.shop) as PanelShop;
		panel.SetTab(PanelShop.TabType.coin);
	}

	/// <summary>
	/// The ad tag reads "playerPurchase_Coin" for coin rewards. After the video, the reward panel's
	/// Set credits the random amount to UserStorage. The ad count drops only when that panel
	/// opened, and its callback refreshes this panel.
	/// </summary>
	private void OnClick_AD(PuzzleRewardType _rewardType)
	{
		EventBus.Dispatch(GameEventType.CLICK_AD, string.Format("playerPurchase_{0}", _rewardType));

		SingletonMB<HeyzapControl>.instance.ShowRewardVideo(
			()	=>
			{
				EventBus.Dispatch(GameEventType.AD_END, string.Format("playerPurchase_{0}", _rewardType));
				var	panel	= GameManager.instance.OpenPopup(PopupType.hintStageReward, () =>
				{
					SetMode(playerID);
					SetCondition(playerID);
					SetRewardButton(playerID);
				}) as PanelHintStageReward;

				if (null == panel)
				{
					return;
				}

				int	rewardNum	= GameManager.instance.GetRewardNumRandomly(_rewardType);
				panel.Set(_rewardType, rewardNum, PanelHintStageReward.Mode.Bonus);

				--UserStorage.AdCountForCoin;
			}
		);
	}

	#region --- event handler ---
	/// <summary>
	/// Only coin changes are handled here; the ad button is refreshed only by Set and the ad
	/// callback.
	/// </summary>
	private void OnGameEvent(GameEventType _e)
	{
		if (_e == GameEventType.ChangeCoinCount)
		{
			SetMode(playerID);
			SetCondition(playerID);
		}
	}
	#endregion --- event handler ---
	#endregion --- methods ---
}
