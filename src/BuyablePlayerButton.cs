/*
 * Shows a player's texture on a button that slides in with a position tween, and opens the
 * locked-player info popup for that player when clicked. Init must run first so the click handler
 * is bound, and Show stores the id that the click handler later reads.
 */
using UnityEngine;

public class BuyablePlayerButton : MonoBehaviour
{
    [SerializeField] private UIButton btn;
    [SerializeField] private TweenPosition tweenPos;
    [SerializeField] private UITexture texture;
    [SerializeField] private LevelMark levelMark;

    private int playerID = -1;



    /// <summary> 버튼 초기화 </summary>
    public void Init()
    {
        EventDelegate.Set(btn.onClick, OnClick_Btn);
    }

    /// <summary> 보여주기 </summary>
    public void Show(int _playerID)
    {
        playerID = _playerID;
        gameObject.SetActive(true);
        // Snaps to the tween's start position so the slide replays from the same spot each time
        // the button is shown.
        transform.localPosition = tweenPos.from;
        texture.mainTexture = GameManager.instance.GetPlayerTexture(playerID);

        tweenPos.ResetToBeginning();
        tweenPos.PlayForward();
    }

    /// <summary> 숨기기 </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SkipAct()
    {
        tweenPos.value = tweenPos.to;
    }

    /// <summary> 클릭 버튼 </summary>
    private void OnClick_Btn()
    {
        var panel = GameManager.instance.OpenPopup(Qualetro.PopupType.lockPlayerInfo) as PanelLockPlayerInfo;
        if (null == panel)
        {
            return;
        }

        panel.Set(playerID);
    }
}
