/*
 * Base behaviour for a popup that animates open by playing forward the UITweeners on its root and
 * direct children, and animates closed by playing them in reverse. Init must run before Open or
 * Close: it stores the popup type, collects child UIPanels sorted by depth, gathers the tweeners
 * and picks the longest one. The longest tweener's onFinished event is the single signal that the
 * whole animation has ended. Open saves two callbacks and fires the opening one when the animation
 * ends. Close, with or without tweening, ends by running the saved close callback and dispatching
 * CloseEndPanel with the popup type.
 */
using UnityEngine;

public abstract class PopupBase : MonoBehaviour
{
    protected Qualetro.PopupType popupType = Qualetro.PopupType.none;

    private System.Collections.Generic.List<UITweener> openingTweeners = new System.Collections.Generic.List<UITweener>();
    /// <summary>
    /// Tweener with the longest duration, so its finish marks the end of all tweeners; it stays
    /// null when no tweener was found, which the count checks guard.
    /// </summary>
    private UITweener maxDurationTweener;
    private System.Action onFinishOpening = () => { };

    private System.Action onClose = () => { };
    private System.Collections.Generic.List<UIPanel> panels = new System.Collections.Generic.List<UIPanel>();

    public virtual void Init(Qualetro.PopupType _popupType)
    {
        popupType = _popupType;

        InitPanels();
        InitOpeningTweeners();
    }

    public virtual void Open(System.Action _onFinishOpening, System.Action _onClose)
    {
        onFinishOpening = _onFinishOpening;
        onClose = _onClose;
        gameObject.SetActive(true);
        if (0 < openingTweeners.Count)
        {
            // Set replaces any handler left on this event, such as the one an earlier animated
            // Close attached.
            EventDelegate.Set(maxDurationTweener.onFinished, OnFinishOpening);
            for (int i = 0; i < openingTweeners.Count; i++)
            {
                openingTweeners[i].PlayForward();
            }
        }
        else
        {
            OnFinishOpening();
        }
    }

    public virtual void Close(bool _tween)
    {
        if (_tween)
        {
            if (0 < openingTweeners.Count)
            {
                EventDelegate.Set(maxDurationTweener.onFinished, () =>
                {
                    gameObject.SetActive(false);
                    OnCloseEnd();
                });
                for (int i = 0; i < openingTweeners.Count; i++)
                {
                    openingTweeners[i].PlayReverse();
                }
            }
            else
            {
                gameObject.SetActive(false);
                OnCloseEnd();
            }
        }
        else
        {
            if (0 < openingTweeners.Count)
            {
                for (int i = 0; i < openingTweeners.Count; i++)
                {
                    // An instant close snaps every tweener back to its starting pose so the next
                    // Open plays from the closed state.
                    openingTweeners[i].ResetToBeginning();
                }
            }
             gameObject.SetActive(false);
            OnCloseEnd();
        }
    }

    private void OnCloseEnd()
    {
        onClose();
        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.CloseEndPanel, popupType);
    }

    public virtual bool CanClose()
    {
        return true;
    }

    public void SetDepth(int _depth)
    {
        for (int i = 0; i < panels.Count; i++)
        {
            // Panels take consecutive depths in sorted order; for example three panels with _depth
            // 20 get 20, 21 and 22, keeping their relative stacking.
            panels[i].depth = _depth + i;
        }
    }

    protected virtual void OnEnable()
    {

    }

    protected virtual void OnDisable()
    {

    }

    protected virtual void OnFinishOpening()
    {
        onFinishOpening();
    }

    protected void InitPanels()
    {
        panels = new System.Collections.Generic.List<UIPanel>(gameObject.GetComponentsInChildren<UIPanel>(true));
        // Ascending depth order is what lets SetDepth keep the authored stacking of the panels.
        panels.Sort((_a, _b) => { return _a.depth - _b.depth; });
    }

    private void InitOpeningTweeners()
    {
        Transform tr = transform;
        // Only the root and its direct children are searched; tweeners deeper in the hierarchy
        // never play.
        openingTweeners.AddRange(tr.GetComponents<UITweener>());

        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            UITweener[] tweeners = tr.GetChild(i).GetComponents<UITweener>();
            if (tweeners != null)
            {
                openingTweeners.AddRange(tweeners);
            }
        }

        if (openingTweeners.Count == 0)
        {
            return;
        }

        maxDurationTweener = openingTweeners[0];
        for (int i = 0; i < openingTweeners.Count; i++)
        {
            // Strict less-than keeps the first of several tweeners with equal longest duration.
            if (maxDurationTweener.duration < openingTweeners[i].duration)
            {
                maxDurationTweener = openingTweeners[i];
            }
        }
    }
}
