/*
 * Shows one player slot. An owned player gets the normal portrait and an unlock button that
 * selects it. An unowned player gets a locked portrait, a progress fill and an acquisition mark,
 * plus a lock button that opens an info popup. Set fills the slot from GameManager data, and while
 * enabled the button listens for GetPlayerByCoin events so it can redraw itself as owned when its
 * player is bought.
 */
using UnityEngine;
using Qualetro.EventBusSystem;
using Qualetro;

public class PlayerSelectButton : MonoBehaviour
{
    [SerializeField] private UIButton btnLock;
    [SerializeField] private UIButton btnUnlock;
    [SerializeField] private UITexture texPlayer;
    [SerializeField] private UITexture texPlayerLock;
    [SerializeField] private UISprite imgEyeOpen;
    [SerializeField] private UISprite imgEyeOpen_Lock;
    [SerializeField] private UISprite imgEyeClose;
    [SerializeField] private UISprite imgEyeClose_Lock;
    [SerializeField] private GameObject selectMark;
    [SerializeField] private UISprite spriteLock;
    [SerializeField] private GameObject coinMark;
    [SerializeField] private UISprite getTypeMark;

    /// <summary>
    /// Stays -1 until Set assigns an id.
    /// </summary>
    private int playerID = -1;
    private System.Action<PlayerSelectButton> onSelect = (PlayerSelectButton _button) => { };

    public void Set(int _id, int _curPlayerID, System.Action<PlayerSelectButton> _onSelect)
    {
        playerID = _id;
        // Stored before SetSelectMark, which may call it.
        onSelect = _onSelect;

        SetImage(_id);
        SetLockInfo(_id);
        SetSelectMark(_curPlayerID);
    }

    public int GetPlayerID()
    {
        return playerID;
    }

    public void SetSelectMark(int _curPlayerID)
    {
        bool active = playerID == _curPlayerID;
        selectMark.SetActive(active);
        // A matching button reports itself so the scroll view learns which button holds the mark.
        if(active)
        {
            onSelect(this);
        }
    }

    void Awake()
    {
        EventDelegate.Set(btnLock.onClick, new EventDelegate.Callback(OnClick_Lock));
        EventDelegate.Set(btnUnlock.onClick, new EventDelegate.Callback(OnClick_Unlock));
    }

    void OnEnable()
    {
        EventBus.Subscribe<GameEventType>(new System.Action<GameEventType, object>(OnGameEvent));
    }

    void OnDisable()
    {
        // Pairs with OnEnable so a disabled button stops reacting to purchases.
        EventBus.Unsubscribe<GameEventType>(new System.Action<GameEventType, object>(OnGameEvent));
    }

    private void SetImage(int _id)
    {
        bool has = GameManager.instance.HasPlayer(_id);
        // Both portraits are hidden first so only the one chosen below stays visible.
        texPlayer.gameObject.SetActive(false);
        texPlayerLock.gameObject.SetActive(false);
        UITexture targetTexture = null;
        UISprite eyeOpenImg = null;
        UISprite eyeCloseImg = null;
        if(has)
        {
            targetTexture = texPlayer;
            eyeOpenImg = imgEyeOpen;
            eyeCloseImg = imgEyeClose;
        }
        else
        {
            targetTexture = texPlayerLock;
            eyeOpenImg = imgEyeOpen_Lock;
            eyeCloseImg = imgEyeClose_Lock;
        }
        targetTexture.gameObject.SetActive(true);
        targetTexture.mainTexture = GameManager.instance.GetPlayerTexture(_id);
        eyeOpenImg.spriteName = GameManager.instance.GetPlayerOpenEyeSpriteName(_id);
        eyeCloseImg.spriteName = GameManager.instance.GetPlayerCloseEyeSpriteName(_id);
    }

    private void SetLockInfo(int _id)
    {
        bool has = GameManager.instance.HasPlayer(_id);
        btnLock.gameObject.SetActive(!has);
        btnUnlock.gameObject.SetActive(has);

        // Both marks start hidden so a redraw after a purchase clears them.
        coinMark.SetActive(false);
        getTypeMark.gameObject.SetActive(false);
        if(!has)
        {
            // The lock sprite's fill shows how far unlocking has progressed, using the rate from
            // GameManager.
            spriteLock.fillAmount = GameManager.instance.GetPlayerRewardProcessRate(_id);
            PlayerGetType playerGetType = GameManager.instance.GetPlayerGetType(_id);
            // Coin-only players show the coin mark; other players show a sprite mark only when
            // GameManager supplies a non-empty name.
            if(playerGetType == PlayerGetType.onlyCoin)
            {
                coinMark.SetActive(true);
            }
            else
            {
                string getTypeMarkName = GameManager.instance.GetPlayerGetMarkName(_id);
                if(getTypeMarkName.CompareTo(string.Empty) != 0)
                {
                    getTypeMark.gameObject.SetActive(true);
                    getTypeMark.spriteName = getTypeMarkName;
                }
            }
        }
    }

    private void OnClick_Lock()
    {
        var panelLockPlayerInfo = GameManager.instance.OpenPopup(PopupType.lockPlayerInfo) as PanelLockPlayerInfo;
        // Stops if the popup did not open as a PanelLockPlayerInfo.
        if(null == panelLockPlayerInfo)
        {
            return;
        }

        panelLockPlayerInfo.Set(playerID);
    }

    private void OnClick_Unlock()
    {
        // Only the unlock button, which is visible for owned players, selects.
        onSelect(this);
    }

    private void OnGameEvent(GameEventType _e, object _param)
    {
        switch(_e)
        {
            case GameEventType.GetPlayerByCoin:
            // The event parameter is the bought player's id, unboxed as an int.
            int boughtPlayerID = (int)_param;
            if(this.playerID == boughtPlayerID)
            {
                SetImage(this.playerID);
                SetLockInfo(this.playerID);
                // Checks the mark again against the stored current player; a match also reports
                // this button through onSelect.
                SetSelectMark(UserStorage.CurPlayer);
            }
            break;
        }
    }
}
