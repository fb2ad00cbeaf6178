/*
 * Shop entry that keeps an id and a click callback from Init and binds its button there. It passes
 * the id to the callback only when purchasing is allowed, and otherwise shows a notice.
 */
using System;
using UnityEngine;

public class ShopItem : MonoBehaviour
{
    #region variable
    [SerializeField]
    UIButton btn;

    [SerializeField]
    UILabel lblPrice;

    int id;

    Action<int> onClick = (_id) => { };
    #endregion

    #region methods
    public void Init (int _id, Action<int> _onClick)
    {
        this.id = _id;
        this.onClick = _onClick;

        EventDelegate.Set(btn.onClick, OnClick_Item);
    }

    public int GetID()
    {
        return id;
    }    

    public void SetPrice(string _price)
    {
        // An empty price leaves the label's current text in place.
        if(_price == string.Empty)
        {
            return;
        }

        lblPrice.text = _price;
    }
          
    #region callback
    void OnClick_Item()
    {
        // When CanPurchase returns false, the callback is not invoked.
        if (GameManager.instance.CanPurchase() == false)
        {
            GameManager.instance.OpenNotice(Localization.Get("PS_UI_0184", true));

            return; 
        }

        onClick(id);
    }
    #endregion

    #endregion
}
