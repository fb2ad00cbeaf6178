/*
 * Opens the subscription reward popup for members and the subscription popup for everyone else.
 * The button passes an empty close callback, while other callers of OpenSubscription can pass
 * their own.
 */
using UnityEngine;
using Qualetro;
using System;

public class MembershipButton : MonoBehaviour
{
    [SerializeField]
    private UIButton btnMembership;

    void Awake()
    {
        EventDelegate.Set(btnMembership.onClick, OnClick_Btn);
    }

    void OnClick_Btn()
    {
        OpenSubscription(() => 
        {
        });
    }

    public void OpenSubscription(Action _onClose)
    {
        PopupType popupType = PopupType.none;
        if (UserStorage.IsMembership)
        {
            popupType = PopupType.subscriptionReward;
        }
        else
        {
            popupType = PopupType.subscription;
        }
        GameManager.instance.OpenPopup(popupType, _onClose);
    }
}
