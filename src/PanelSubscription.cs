/*
 * Shows three subscription offers with their localized prices and buys the one chosen. Init maps
 * item positions 0, 1 and 2 to the weekly, monthly and yearly product IDs, and maps each ID to an
 * analytics name; each ShopItem reports clicks by its position. A click dispatches a ClickProduct
 * event with name and price, then starts the purchase. Success on any of the three IDs turns off
 * ads, hides the banner, marks membership and opens the subscription reward popup, and closing
 * that popup closes this one. Opening records the open time and refreshes the guide text and
 * prices.
 */
using System.Collections.Generic;
using UnityEngine;

using Qualetro;
using Qualetro.EventBusSystem;

public class PanelSubscription : PopupBase
{
    [SerializeField]
    private UIButton btnClose;
    [SerializeField]
    private UIButton btnRestore;
    [SerializeField]
    private UIButton btnEULA;
    [SerializeField]
    private UIButton btnPrivacy;

    [SerializeField]
    private List<ShopItem> items;

    [SerializeField]
    private UILabel lblGuide;

    /// <summary>
    /// Keys are the ShopItem positions passed to Init, built in InitProductIds.
    /// </summary>
    Dictionary<int, string> productIDs;
    /// <summary>
    /// Product ID to the name sent with ClickProduct; Dispatch_ClickProduct throws for an ID
    /// missing here.
    /// </summary>
    Dictionary<string, string> productNames;

    public override void Init(PopupType _popupType)
    {
        base.Init(_popupType);

        InitRestoreButton();
        InitEulaButton();
        InitPrivacyButton();
        InitItems();

        EventDelegate.Set(btnClose.onClick, () => { OnClick_Close(); });
    }

    public override void Open(System.Action _onFinishOpening = null, System.Action _onClose = null)
    {
        base.Open(_onFinishOpening, _onClose);

        // Stores the date with the time, as the hourly check after a clear reads it back as a date.
        UserStorage.SubsPopupOpenDate = TimeUtil.Now.ToString();

        SetGuide();
        SetProductPrice();
    }

    private void SetGuide()
    {
        // The localized guide format receives the weekly price as its argument.
        string guide = Localization.Get("PS_UI_0175", true);

        string originWeekPrice = GameManager.instance.GetProductLocalizedPrice(Constants.PID_SUBS_W_1);

        lblGuide.text = string.Format(guide, originWeekPrice);
        
    }

    /// <summary>
    /// Loops over the three mapped IDs and prices items at the same positions, so items must hold
    /// at least three entries in weekly, monthly, yearly order.
    /// </summary>
    private void SetProductPrice()
    {
        for (int i = 0; i < productIDs.Count; ++i)
        {
            items[i].SetPrice(GetPriceString(productIDs[i]));
        }
    }

    /// <summary>
    /// Only the weekly product wraps its price in an extra localized format; monthly and yearly
    /// show the raw localized price.
    /// </summary>
    private string GetPriceString(string _pid)
    {
        string price = GameManager.instance.GetProductLocalizedPrice(_pid);
        if (Constants.PID_SUBS_W_1.Equals(_pid))
        {
            price = string.Format(Localization.Get("PS_UI_0163", true), price);
        }

        return price;
    }

    private void InitRestoreButton()
    {
        // The restore button is always hidden and gets no click handler.
        btnRestore.gameObject.SetActive(false);
    }

    private void InitEulaButton()
    {
        EventDelegate.Set(btnEULA.onClick, () =>
        {
            Application.OpenURL(Localization.Get("PS_UI_0168", true));
        });
    }

    private void InitPrivacyButton()
    {
        EventDelegate.Set(btnPrivacy.onClick, ()=>
        {
            Application.OpenURL(Localization.Get("PS_UI_0169", true));
        });
    }

    private void InitItems()
    {
        InitProductIds();
        InitProductNames();

        for (int i = 0; i < items.Count; ++i)
        {
            items[i].Init(i, OnClick_Item);
        }
    }

    private void InitProductIds()
    {
        productIDs = new Dictionary<int, string>();
        productIDs.Add(0, Constants.PID_SUBS_W_1);
        productIDs.Add(1, Constants.PID_SUBS_M_1);
        productIDs.Add(2, Constants.PID_SUBS_Y_1);
    }

    private void InitProductNames()
    {
        productNames = new Dictionary<string, string>();
        productNames.Add(Constants.PID_SUBS_W_1, "Subs_W1");
        productNames.Add(Constants.PID_SUBS_M_1, "Subs_M1");
        productNames.Add(Constants.PID_SUBS_Y_1, "Subs_Y1");
    }

    private void OnClick_Close()
    {
        GameManager.instance.ClosePopupWithoutTween(popupType);
    }

    /// <summary>
    /// The position from the clicked item indexes productIDs, so only 0 to 2 are valid.
    /// </summary>
    private void OnClick_Item(int _itemID)
    {
        string pid = productIDs[_itemID];

        Dispatch_ClickProduct(pid);

        GameManager.instance.Purchase(pid, OnSuccessPurchase);
    }
    
    private void Dispatch_ClickProduct(string _productID)
    {
        string price = GameManager.instance.GetProductLocalizedPrice(_productID);

        Dictionary<string, string> param = new Dictionary<string, string>()
        {
            {"name", productNames[_productID] },
            {"price", price }
        };

        EventBus.Dispatch(GameEventType.ClickProduct, param);
    }

    /// <summary>
    /// Compares the returned ID with the three subscriptions, so a callback for any other product
    /// changes nothing.
    /// </summary>
    private void OnSuccessPurchase(string _id)
    {
        if (Constants.PID_SUBS_W_1.Equals(_id) || Constants.PID_SUBS_M_1.Equals(_id) || Constants.PID_SUBS_Y_1.Equals(_id))
        {
            UserStorage.NoAds = true;
            GameManager.instance.HideBanner();

            UserStorage.IsMembership = true;

            GameManager.instance.OpenPopup(PopupType.subscriptionReward, () => 
            {
                OnClick_Close();
            });
        }
    }
}
