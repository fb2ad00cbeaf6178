/*
 * In-app shop popup with a hint tab and a coin tab. Init records scroll view positions, wires the
 * tab view, builds product ID, amount and analytics name tables keyed to item indices, and binds
 * the item and reward ad buttons. Init must run before Open, because Open reads those tables. Each
 * Open resets the scroll views, selects the hint tab, and refreshes the no-ads button, prices and
 * current counts. Purchases and reward videos report through event bus dispatches and end by
 * opening the hint stage reward popup, whose close refreshes the displayed counts.
 */
using System;
using System.Collections.Generic;
using Qualetro;
using UnityEngine;


public class PanelShop : PopupBase
{
    /// <summary>
    /// Values equal the tab indices passed to the tab view and returned by its tab click callback.
    /// </summary>
    public enum TabType
    {
        hint = 0,
        coin = 1
    }

    [SerializeField]
    private UIButton btnClose;

    [Space]
    [SerializeField]
    private UIButton btnNoAds;

    [SerializeField]
    private UILabel lblNoAdsPrice;

    /// <summary>
    /// An item's position in this list becomes its ID in Init and is its key into hintProductIDs,
    /// which holds keys 0 through 5 only.
    /// </summary>
    [Space]
    [SerializeField]
    private List<ShopItem> hintItems;

    /// <summary>
    /// Same index-to-key rule as hintItems, applied against coinProductIDs.
    /// </summary>
    [SerializeField]
    private List<ShopItem> coinItems;

    [Space]
    [SerializeField]
    private RewardAdButton rewardButtonHint;

    [SerializeField]
    private RewardAdButton rewardButtonCoin;

    [Space]
    [SerializeField]
    private UILabel lblCurHint;

    [SerializeField]
    private UILabel lblCurCoin;

    [SerializeField]
    private GameObject curHintRoot;

    [SerializeField]
    private GameObject curCoinRoot;

    [Space]
    [SerializeField]
    private TabView tabView;

    /// <summary>
    /// Each entry's starting local position is captured in Init and restored on every Open.
    /// </summary>
    [Space]
    [SerializeField]
    private List<UIScrollView> scrollViews;

    /// <summary>
    /// Analytics name per product ID, read by Dispatch_ClickProduct; every ID passed there needs an
    /// entry, or the indexer throws.
    /// </summary>
    private Dictionary<string, string> productNames;

    /// <summary>
    /// Maps an item index to a store product ID, one table per tab.
    /// </summary>
    private Dictionary<int, string> hintProductIDs;
    private Dictionary<int, string> coinProductIDs;

    /// <summary>
    /// Maps a product ID to the granted amount. OnSuccessPurchase uses membership in these tables
    /// to tell hint purchases from coin purchases.
    /// </summary>
    private Dictionary<string, int> hintAmounts;
    private Dictionary<string, int> coinAmounts;

    /// <summary>
    /// Parallel to scrollViews by index.
    /// </summary>
    private List<Vector3> scrollViewOriginLocalPosList;

    /// <summary>
    /// Decides which current-goods root SetCurGoodsInfo shows.
    /// </summary>
    private TabType curTabType = TabType.hint;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        // Subscribed in Init so ChangeNoAds events reach OnGameEvent.
        EventBusSystem.EventBus.Subscribe<GameEventType>(OnGameEvent);

        // Must run before any Open, since SetScrollViews reads the captured positions by index.
        InitScrollViews();

        this.tabView.Init();
        this.tabView.onClickTab = OnClick_Tab;

        InitProductIds();
        InitProductAmounts();
        InitProductNames();

        EventDelegate.Set(this.btnClose.onClick, this.OnClick_Close);

        // Both reward ad buttons share OnClick_AD, which branches on the reward type passed back.
        this.rewardButtonHint.Init(PuzzleRewardType.Hint, OnClick_AD);
        for (int i = 0; i < this.hintItems.Count; ++i)
        {
            this.hintItems[i].Init(i, OnClick_ItemHint);
        }

        this.rewardButtonCoin.Init(PuzzleRewardType.Coin, OnClick_AD);
        for (int i = 0; i < this.coinItems.Count; ++i)
        {
            this.coinItems[i].Init(i, OnClick_ItemCoin);
        }
    }

    public override void Open(Action _onFinishOpening, Action _onClose)
    {
        base.Open(_onFinishOpening, _onClose);

        // SetTab runs before SetCurGoodsInfo so the counts root matches the hint tab selected on
        // each Open.
        SetScrollViews();
        SetTab(TabType.hint);

        SetNoAdsButton();
        SetProductPrice();

        SetCurGoodsInfo();

        EventBusSystem.EventBus.Dispatch(GameEventType.OpenShop);
    }

    public void SetTab(TabType _tabType)
    {
        this.curTabType = _tabType;
        this.tabView.Click_Tab((int)this.curTabType);
    }

    private void InitScrollViews()
    {
        this.scrollViewOriginLocalPosList = new List<Vector3>();
        for (int i = 0; i < this.scrollViews.Count; ++i)
        {
            this.scrollViewOriginLocalPosList.Add(this.scrollViews[i].transform.localPosition);
        }
    }

    private void InitProductIds()
    {
        this.hintProductIDs = new Dictionary<int, string>();
        this.hintProductIDs.Add(0, Constants.PID_CASH_001);
        this.hintProductIDs.Add(1, Constants.PID_CASH_002);
        this.hintProductIDs.Add(2, Constants.PID_CASH_003);
        this.hintProductIDs.Add(3, Constants.PID_CASH_004);
        this.hintProductIDs.Add(4, Constants.PID_CASH_005);
        this.hintProductIDs.Add(5, Constants.PID_CASH_006);

        this.coinProductIDs = new Dictionary<int, string>();
        this.coinProductIDs.Add(0, Constants.PID_COIN_001);
        this.coinProductIDs.Add(1, Constants.PID_COIN_002);
        this.coinProductIDs.Add(2, Constants.PID_COIN_003);
        this.coinProductIDs.Add(3, Constants.PID_COIN_004);
        this.coinProductIDs.Add(4, Constants.PID_COIN_005);
        this.coinProductIDs.Add(5, Constants.PID_COIN_006);
    }

    private void InitProductAmounts()
    {
        this.hintAmounts = new Dictionary<string, int>();
        this.hintAmounts.Add(Constants.PID_CASH_001, Constants.PID_CASH_001_AMT);
        this.hintAmounts.Add(Constants.PID_CASH_002, Constants.PID_CASH_002_AMT);
        this.hintAmounts.Add(Constants.PID_CASH_003, Constants.PID_CASH_003_AMT);
        this.hintAmounts.Add(Constants.PID_CASH_004, Constants.PID_CASH_004_AMT);
        this.hintAmounts.Add(Constants.PID_CASH_005, Constants.PID_CASH_005_AMT);
        this.hintAmounts.Add(Constants.PID_CASH_006, Constants.PID_CASH_006_AMT);

        this.coinAmounts = new Dictionary<string, int>();
        this.coinAmounts.Add(Constants.PID_COIN_001, Constants.PID_COIN_001_AMT);
        this.coinAmounts.Add(Constants.PID_COIN_002, Constants.PID_COIN_002_AMT);
        this.coinAmounts.Add(Constants.PID_COIN_003, Constants.PID_COIN_003_AMT);
        this.coinAmounts.Add(Constants.PID_COIN_004, Constants.PID_COIN_004_AMT);
        this.coinAmounts.Add(Constants.PID_COIN_005, Constants.PID_COIN_005_AMT);
        this.coinAmounts.Add(Constants.PID_COIN_006, Constants.PID_COIN_006_AMT);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each product constant must be distinct. Names
    /// take the form "Hint_" or "Coin_" plus the amount constant; for example, an amount of 100
    /// gives "Coin_100".
    /// </summary>
    private void InitProductNames()
    {
        this.productNames = new Dictionary<string, string>();
        this.productNames.Add(Constants.PID_NO_ADS, "NoAds");
        this.productNames.Add(Constants.PID_CASH_001, string.Format("Hint_{0}", Constants.PID_CASH_001_AMT));
        this.productNames.Add(Constants.PID_CASH_002, string.Format("Hint_{0}", Constants.PID_CASH_002_AMT));
        this.productNames.Add(Constants.PID_CASH_003, string.Format("Hint_{0}", Constants.PID_CASH_003_AMT));
        this.productNames.Add(Constants.PID_CASH_004, string.Format("Hint_{0}", Constants.PID_CASH_004_AMT));
        this.productNames.Add(Constants.PID_CASH_005, string.Format("Hint_{0}", Constants.PID_CASH_005_AMT));
        this.productNames.Add(Constants.PID_CASH_006, string.Format("Hint_{0}", Constants.PID_CASH_006_AMT));
        this.productNames.Add(Constants.PID_COIN_001, string.Format("Coin_{0}", Constants.PID_COIN_001_AMT));
        this.productNames.Add(Constants.PID_COIN_002, string.Format("Coin_{0}", Constants.PID_COIN_002_AMT));
        this.productNames.Add(Constants.PID_COIN_003, string.Format("Coin_{0}", Constants.PID_COIN_003_AMT));
        this.productNames.Add(Constants.PID_COIN_004, string.Format("Coin_{0}", Constants.PID_COIN_004_AMT));
        this.productNames.Add(Constants.PID_COIN_005, string.Format("Coin_{0}", Constants.PID_COIN_005_AMT));
        this.productNames.Add(Constants.PID_COIN_006, string.Format("Coin_{0}", Constants.PID_COIN_006_AMT));
    }

    /// <summary>
    /// N0 formatting adds digit grouping and drops decimals, so 12345 shows as "12,345" under an
    /// English culture. Both roots are hidden first so exactly one ends up active.
    /// </summary>
    private void SetCurGoodsInfo()
    {
        this.lblCurHint.text = UserStorage.Hint.ToString("N0");
        this.lblCurCoin.text = UserStorage.Coin.ToString("N0");

        this.curHintRoot.SetActive(false);
        this.curCoinRoot.SetActive(false);

        if (this.curTabType == TabType.hint)
        {
            this.curHintRoot.SetActive(true);
        }
        else
        {
            this.curCoinRoot.SetActive(true);
        }
    }

    private void SetScrollViews()
    {
        for (int i = 0; i < this.scrollViews.Count; ++i)
        {
            // Stops a running spring so it does not pull the content away again after the reset.
            this.scrollViews[i].DisableSpring();

            // Offset from the current position to the captured one. An origin of (0,0,0) and a
            // current position of (0,-250,0) give (0,250,0), which moves the panel back to its
            // origin.
            Vector3 _dist = this.scrollViewOriginLocalPosList[i] - this.scrollViews[i].transform.localPosition;
            this.scrollViews[i].MoveRelative(_dist);
        }
    }

    /// <summary>
    /// Runs on Open and on ChangeNoAds. The button is hidden once NoAds is owned, and the handler
    /// and localized price are bound only while it is shown.
    /// </summary>
    private void SetNoAdsButton()
    {
        bool _hasNoAds = UserStorage.NoAds;
        this.btnNoAds.gameObject.SetActive(!_hasNoAds);
        if (!_hasNoAds)
        {
            EventDelegate.Set(this.btnNoAds.onClick, OnClick_NoAds);
            this.lblNoAdsPrice.text = GameManager.instance.GetProductLocalizedPrice(Constants.PID_NO_ADS);
        }
    }

    private void SetProductPrice()
    {
        for (int i = 0; i < this.hintItems.Count; ++i)
        {
            // Each item's GetID result must be a key of the matching product table, or the indexer
            // throws.
            string _price = GameManager.instance.GetProductLocalizedPrice(this.hintProductIDs[this.hintItems[i].GetID()]);
            this.hintItems[i].SetPrice(_price);
        }

        for (int i = 0; i < this.coinItems.Count; ++i)
        {
            string _price = GameManager.instance.GetProductLocalizedPrice(this.coinProductIDs[this.coinItems[i].GetID()]);
            this.coinItems[i].SetPrice(_price);
        }
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(PopupType.shop);
    }

    private void OnClick_Tab(int _tabID)
    {
        // Any index other than 0 gives a value that SetCurGoodsInfo treats as the coin tab.
        this.curTabType = (TabType)_tabID;

        SetCurGoodsInfo();
    }

    private void OnClick_AD(PuzzleRewardType _rewardType)
    {
        EventBusSystem.EventBus.Dispatch(GameEventType.CLICK_AD, "shop");
        SingletonMB<HeyzapControl>.instance.ShowRewardVideo(() =>
        {
            EventBusSystem.EventBus.Dispatch(GameEventType.AD_END, "shop");

            // Hint rewards use REWARD_COUNT_SHOP; any other type, here coin, grants 5.
            int _count = _rewardType == PuzzleRewardType.Hint ? Constants.REWARD_COUNT_SHOP : 5;
            // Runs inside the video callback, so the reward popup opens only when that callback
            // fires.
            OpenHintRewardPanel(_rewardType, _count, PanelHintStageReward.Mode.Bonus);
        });
    }

    private void OnClick_NoAds()
    {
        // The click is reported before the purchase starts, so it is logged whatever the purchase
        // outcome.
        this.Dispatch_ClickProduct(Constants.PID_NO_ADS);

        GameManager.instance.Purchase(Constants.PID_NO_ADS, this.OnSuccessPurchase);
    }

    private void OnClick_ItemHint(int _itemID)
    {
        string _productID = this.hintProductIDs[_itemID];
        this.Dispatch_ClickProduct(_productID);

        GameManager.instance.Purchase(_productID, this.OnSuccessPurchase);
    }

    private void OnClick_ItemCoin(int _itemID)
    {
        string _productID = this.coinProductIDs[_itemID];
        this.Dispatch_ClickProduct(_productID);

        GameManager.instance.Purchase(_productID, this.OnSuccessPurchase);
    }

    private void Dispatch_ClickProduct(string _productID)
    {
        string _price = GameManager.instance.GetProductLocalizedPrice(_productID);
        // Carries the product's analytics name and its localized price string.
        Dictionary<string, string> _params = new Dictionary<string, string>
        {
            {"name", this.productNames[_productID]},
            {"price", _price}
        };
        EventBusSystem.EventBus.Dispatch(GameEventType.ClickProduct, _params);
    }

    private void OpenHintRewardPanel(PuzzleRewardType _rewardType, int _count, PanelHintStageReward.Mode _mode)
    {
        // The close callback refreshes the count labels when the reward popup closes.
        PanelHintStageReward _panelHintStageReward = GameManager.instance.OpenPopup(PopupType.hintStageReward, () =>
        {
            SetCurGoodsInfo();
        }) as PanelHintStageReward;

        // OpenPopup's result is cast with as, so a different or missing popup makes this return
        // and Set is skipped.
        if (null == _panelHintStageReward)
        {
            return;
        }

        _panelHintStageReward.Set(_rewardType, _count, _mode);
    }

    private void OnGameEvent(GameEventType _e)
    {
        // Only ChangeNoAds is handled; other events are ignored.
        switch (_e)
        {
            case GameEventType.ChangeNoAds:
                SetNoAdsButton();
                break;
        }
    }

    private void OnSuccessPurchase(string _id)
    {
        //check has purchased products
        int _amt = 0;
        // _amt stays 0 for the no-ads product and for any ID in neither amount table, so no reward
        // popup opens for them. A hint ID with amount 10 opens the popup in Purchase mode with 10.
        PuzzleRewardType _rewardType = PuzzleRewardType.Hint;
        if (string.Equals(_id, Constants.PID_NO_ADS))
        {
            UserStorage.NoAds = true;
            GameManager.instance.HideBanner();

            GameManager.instance.OpenPopup(PopupType.noAdsPurchaseConfirm);
        }
        else if (this.hintAmounts.ContainsKey(_id))
        {
            _amt = this.hintAmounts[_id];
            _rewardType = PuzzleRewardType.Hint;
        }
        else if (this.coinAmounts.ContainsKey(_id))
        {
            _amt = this.coinAmounts[_id];
            _rewardType = PuzzleRewardType.Coin;
        }

        if (0 < _amt)
        {
            OpenHintRewardPanel(_rewardType, _amt, PanelHintStageReward.Mode.Purchase);
        }
    }
}
