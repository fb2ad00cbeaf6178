/*
 * Displays the current character's texture and open and closed eye sprites, which GameManager
 * looks up by the stored character index. Init subscribes to game events so that a ChangePlayer
 * event reruns Set.
 */
using UnityEngine;
using Qualetro;

public class CurPlayer : MonoBehaviour
{
    [SerializeField]
    private UITexture texture;
    [SerializeField]
    private UISprite imgEyeOpen;
    [SerializeField]
    private UISprite imgEyeClose;

    public void Init()
    {
        EventBusSystem.EventBus.Subscribe<GameEventType>(OnGameEvent);
    }

    public void Set()
    {
        // Init does not call Set, so Set must also be called once directly to show the first
        // character.
        var charIndex = UserStorage.CurPlayer;
        texture.mainTexture = GameManager.instance.GetPlayerTexture(charIndex);
        imgEyeOpen.spriteName = GameManager.instance.GetPlayerOpenEyeSpriteName(charIndex);
        imgEyeClose.spriteName = GameManager.instance.GetPlayerCloseEyeSpriteName(charIndex);

    }

    void OnGameEvent(GameEventType _e)
    {
        switch (_e)
        {
            case GameEventType.ChangePlayer:
                Set();
                break;
        }
    }
}
