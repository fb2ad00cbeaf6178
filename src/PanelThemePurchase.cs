/*
 * Shows what a mode costs in coins and lets the player buy it, open the coin shop, or watch an ad
 * for coins. Set fills in the artwork, name, puzzle count, buy or shop widget, marks, progress bar
 * and ad button for one ModeType, and is called after the popup opens. While open, the popup
 * subscribes to game events and redraws the buy state and bar whenever the coin count changes. An
 * ad reward redraws them when its popup closes. Buying closes this popup, opens the purchase
 * confirmation and deducts the price.
 */
using UnityEngine;

using Qualetro;
using Qualetro.EventBusSystem;

public class PanelThemePurchase : PopupBase
{
    [SerializeField]
    private UIButton btnClose;
    [SerializeField]
    private UIButton btnBuy;
    [SerializeField]
    private UIButton btnShop;

    [SerializeField]
    private GameObject buyOff; // 상점 + 버튼

    [SerializeField]
    private UISprite imgTheme;
    [SerializeField]
    private UILabel lblThemeName;
    [SerializeField]
    private UILabel lblCondition;
    [SerializeField]
    private UILabel lblConditionState;
    [SerializeField]
    private UILabel lblStageCount;
    [SerializeField]
    private UIProgressBar conditionBar;

    [SerializeField]
    private RewardAdButton btnReward; // 코인 보상 광고 버튼
    [SerializeField]
    private UILabel lblAdCount; // 코인 보상을 받을 수 있는 광고 보유 횟수

    [SerializeField]
    private GameObject marksTheme;
    [SerializeField]
    private GameObject marksHard;

    /// <summary>
    /// The bar is reddish while coins fall short and turns green once it is full.
    /// </summary>
    private readonly Color GAUGE_COLOR_NORMAL = new Color(197.0f / 255.0f, 45.0f / 255.0f, 0.0f / 255.0f);
    private readonly Color GAUGE_COLOR_FULL = new Color(0.0f / 255.0f, 128.0f / 255.0f, 0.0f / 255.0f);

    /// <summary>
    /// Remembered from Set so button handlers and event refreshes act on the same mode.
    /// </summary>
    private ModeType stageType = ModeType.none;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        EventDelegate.Set(btnClose.onClick, OnClick_Close);
        EventDelegate.Set(btnBuy.onClick, OnClick_Buy);
        EventDelegate.Set(btnShop.onClick, OnClick_Shop);

        btnReward.Init(PuzzleRewardType.Coin, OnClick_AD);
    }

    public override void Open(System.Action _onFinishOpening = null, System.Action _onClose = null)
    {
        base.Open(_onFinishOpening, _onClose);

        EventBus.Subscribe<GameEventType>(OnGameEvent);
    }

    /// <summary>
    /// Unsubscribes on close so a closed popup no longer redraws on coin changes.
    /// </summary>
    public override void Close(bool _tween)
    {
        base.Close(_tween);

        EventBus.Unsubscribe<GameEventType>(OnGameEvent);
    }

    public void Set(ModeType _stageType)
    {
        stageType = _stageType;

        imgTheme.spriteName = GameManager.instance.GetSpriteName_Plate(stageType);
        lblThemeName.text = GameManager.instance.GetModeName(_stageType);
        lblStageCount.text = TablePuzzle.instance.GetPuzzleCount(_stageType).ToString();

        SetMode(stageType);
        SetMarks(stageType);
        SetCondition(stageType);
        SetRewardButton();
    }

    /// <summary>
    /// Clamps the coin ratio to 0..1. For example, 150 coins against a price of 200 gives 0.75 and
    /// the red colour, while 250 coins gives 1 and green. The label still shows the raw counts, as
    /// in (250 / 200).
    /// </summary>
    private void SetCondition(ModeType _stageType)
    {
        int price = GameManager.instance.GetThemePrice(_stageType);
        int myCoin = UserStorage.Coin;

        lblConditionState.text = string.Format("({0} / {1})", myCoin, price);
        lblCondition.text = string.Format(Localization.Get("PS_UI_0069", true), price);

        conditionBar.value = Mathf.Clamp(myCoin / (float)price, 0, 1);

        Color barColor = GAUGE_COLOR_NORMAL;
        if (1.0f <= conditionBar.value)
        {
            barColor = GAUGE_COLOR_FULL;
        }
        conditionBar.foregroundWidget.color = barColor;
    }

    /// <summary>
    /// Shows the buy button when coins cover the price and the shop widget otherwise; only one of
    /// them is active.
    /// </summary>
    private void SetMode(ModeType _stageType)
    {
        int price = GameManager.instance.GetThemePrice(_stageType);
        bool canBuy = price <= UserStorage.Coin;

        btnBuy.gameObject.SetActive(canBuy);
        buyOff.SetActive(!canBuy);
    }

    /// <summary>
    /// Level and theme modes show the theme mark; any other mode shows the hard mark.
    /// </summary>
    private void SetMarks(ModeType _modeType)
    {
        bool isTheme = EnumUtil.IsLevel(_modeType) || EnumUtil.IsTheme(_modeType);
        marksTheme.SetActive(isTheme);
        marksHard.SetActive(!isTheme);
    }

    /// <summary>
    /// A negative stored count is shown as 0, and the ad button is hidden.
    /// </summary>
    private void SetRewardButton()
    {
        int adCount = UserStorage.AdCountForCoin;
        if (adCount < 0) adCount = 0;

        lblAdCount.text = adCount.ToString();
        btnReward.gameObject.SetActive(0 < adCount);
    }

    void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }

    /// <summary>
    /// Closes this popup before opening the confirmation. The coins are deducted right after it
    /// opens, while the PurchaseTheme event is dispatched only when the confirmation closes.
    /// </summary>
    private void OnClick_Buy()
    {
        OnClick_Close();

        PanelModePurchaseConfirm panel = GameManager.instance.OpenPopup(PopupType.modePurchaseConfirm, () =>
        {
            EventBus.Dispatch(GameEventType.PurchaseTheme, stageType);
        }) as PanelModePurchaseConfirm;

        panel.Set(stageType);

        int price = GameManager.instance.GetThemePrice(stageType);
        UserStorage.Coin -= price;
    }

    private void OnClick_Shop()
    {
        PanelShop panel = GameManager.instance.OpenPopup(PopupType.shop) as PanelShop;
        panel.SetTab(PanelShop.TabType.coin);
    }

    /// <summary>
    /// Both ad events tag their source with the reward type. If the reward popup cannot be used as
    /// a PanelHintStageReward, nothing is granted and the ad count stays unchanged. Otherwise a
    /// random count is granted, the ad count drops by one, and closing the reward redraws the buy
    /// state, bar and ad button.
    /// </summary>
    private void OnClick_AD(PuzzleRewardType _rewardType)
    {
        EventBus.Dispatch(GameEventType.CLICK_AD, "themePurchase_" + _rewardType);

        var heyzap = SingletonMB<HeyzapControl>.instance;
        heyzap.ShowRewardVideo(() =>
        {
            EventBus.Dispatch(GameEventType.AD_END, "themePurchase_" + _rewardType);

            PanelHintStageReward panel = GameManager.instance.OpenPopup(PopupType.hintStageReward, () =>
            {
                SetMode(stageType);
                SetCondition(stageType);
                SetRewardButton();
            }) as PanelHintStageReward;

            if (null == panel) return;

            int rewardCount = GameManager.instance.GetRewardNumRandomly(_rewardType);
            panel.Set(_rewardType, rewardCount, PanelHintStageReward.Mode.Bonus);

            UserStorage.AdCountForCoin--;
        });
    }

    /// <summary>
    /// Only ChangeCoinCount is handled; other event types are ignored.
    /// </summary>
    private void OnGameEvent(GameEventType _e)
    {
        switch (_e)
        {
            case GameEventType.ChangeCoinCount:
                SetMode(stageType);
                SetCondition(stageType);
                break;
        }
    }
}
