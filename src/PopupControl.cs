/*
 * Owns a fixed list of popups addressed by PopupType value and tracks the open ones in openPopups,
 * in the order they were opened. Open and Close each show the block object, and the popup's
 * callbacks hide it again when the open animation finishes or the close ends. Every Open reassigns
 * depths so that later popups draw above earlier ones, while transition and loading get fixed high
 * depths. OpenPanel and ClosePanel are dispatched at once, and the popup itself sends
 * CloseEndPanel once closing actually ends. Init must run first so each popup learns its type.
 */
using UnityEngine;

public class PopupControl : MonoBehaviour
{
    /// <summary>
    /// Each popup's position in this list must equal its PopupType value, since Init assigns types
    /// by index and every lookup casts the type to an index.
    /// </summary>
    [SerializeField] private System.Collections.Generic.List<PopupBase> popups;
    [SerializeField] private GameObject block;

    private readonly int DEPTH_BASE = 10;
    private readonly int DEPTH_TRANSITION = 1000;
    private readonly int DEPTH_LOADING = 1100;

    /// <summary>
    /// The last entry is the most recently opened popup and counts as the top one.
    /// </summary>
    private System.Collections.Generic.List<Qualetro.PopupType> openPopups = new System.Collections.Generic.List<Qualetro.PopupType>();

    public void Init()
    {
        for (int i = 0; i < popups.Count; i++)
        {
            popups[i].Init((Qualetro.PopupType)i);
            popups[i].gameObject.SetActive(false);
        }
    }

    public PopupBase Open(Qualetro.PopupType _type, System.Action _onClose)
    {
        // 이미 해당 팝업이 켜지는 중이라면 무시
        if (openPopups.Contains(_type))
        {
            // A second Open of a popup that is already open returns null, so callers must handle a
            // null result.
            return null;
        }

        // The block stays up until the opening animation ends; the first callback then hides it.
        OpenBlock();
        popups[(int)_type].Open(delegate
        {
            CloseBlock();
        }, delegate
        {
            // Close shows the block again, so the close callback hides it before running the
            // caller's callback.
            CloseBlock();
            _onClose();
        });

        openPopups.Add(_type);

        // 매번 팝업의 변동사항이 생길 때 마다 해당 팝업들의 depth 재설정
        SetPopupDepth();

        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.OpenPanel, _type);

        return popups[(int)_type];
    }

    public void Close(Qualetro.PopupType _type, bool _tween)
    {
        // 이미 닫혀있다면 무시
        if (!openPopups.Contains(_type))
        {
            return;
        }

        OpenBlock();

        // Depths of the popups still open are not recomputed here; they keep the values set at
        // their last Open.
        int index = openPopups.FindIndex(e => e == _type);
        openPopups.RemoveAt(index);

        popups[(int)_type].Close(_tween);
        // ClosePanel goes out immediately, even when an animated close is still running.
        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.ClosePanel, _type);
    }

    public void OpenBlock()
    {
        block.SetActive(true);
    }

    public void CloseBlock()
    {
        block.SetActive(false);
    }

    public void OpenLoading()
    {
        Open(Qualetro.PopupType.loading, () => { });
    }

    public void CloseLoading()
    {
        // Loading popups always close without tweening.
        Close(Qualetro.PopupType.loading, false);
    }

    public void OpenLoading_Save()
    {
        Open(Qualetro.PopupType.loadingSave, () => { });
    }

    public void CloseLoading_Save()
    {
        Close(Qualetro.PopupType.loadingSave, false);
    }

    public void OpenLoading_Load()
    {
        Open(Qualetro.PopupType.loadingLoad, () => { });
    }

    public void CloseLoading_Load()
    {
        Close(Qualetro.PopupType.loadingLoad, false);
    }

    /// <summary>
    /// 가장 상위에 있는 팝업의 타입을 찾아 보낸다.
    /// </summary>
    public Qualetro.PopupType GetTopPopupType()
    {
        Qualetro.PopupType curPopupType = Qualetro.PopupType.none;

        if (openPopups.Count != 0)
        {
            curPopupType = openPopups[openPopups.Count - 1];
        }

        return curPopupType;
    }

    public PopupBase GetOpeningPopup(Qualetro.PopupType _type)
    {
        if (!openPopups.Contains(_type))
        {
            return null;
        }
        return popups[((int)_type)];
    }

    public bool IsBlocked()
    {
        // An active block counts as blocked whatever is open.
        if (block.activeSelf == true)
        {
            return true;
        }

        if (openPopups.Count == 0)
        {
            return false;
        }

        // Only loading and transition block input; loadingSave and loadingLoad do not.
        return openPopups.Contains(Qualetro.PopupType.loading) || openPopups.Contains(Qualetro.PopupType.transition);
    }

    public bool IsPopupOpening()
    {
        return !(0 == openPopups.Count);
    }

    /// <summary>
    /// 열려 있는 팝업들의 depth를 재설정한다.
    /// </summary>
    private void SetPopupDepth()
    {
        for (int i = 0; i < openPopups.Count; ++i)
        {
            Qualetro.PopupType curType = openPopups[i];

            int depth = 0;
            if (curType == Qualetro.PopupType.transition)
            {
                depth = DEPTH_TRANSITION;
            }
            else if (curType == Qualetro.PopupType.loading)
            {
                depth = DEPTH_LOADING;
            }
            else
            {
                // The position counts all open entries, including transition and loading; for
                // example, with [A, transition, B] open, A gets depth 10, transition 1000 and B
                // 30.
                depth = DEPTH_BASE * (i + 1);
            }

            popups[(int)curType].SetDepth(depth);
        }
    }
}
