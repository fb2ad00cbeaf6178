using UnityEngine;

/// <summary>
/// Option screen, opened by the title's option button: language, cloud save and load, restoring
/// purchases, and signing in to or out of the game service. Only the sign-in button or the sign-out
/// button shows, whichever matches the current state.
/// </summary>
public class SceneOption : SceneBase
{
    [SerializeField]
    UIButton        btnBack;

    [SerializeField]
    UIButton        btnLanguage;

    [SerializeField]
    UIButton        btnSaveLoad;

    [SerializeField]
    UIButton        btnRestore;

    [SerializeField]
    UIButton        btnLogin;

    [SerializeField]
    UIButton        btnLogout;

    public override Qualetro.SceneType GetSceneType()
    {
        return Qualetro.SceneType.Option;
    }

    public override void Init()
    {
        base.Init();

        EventDelegate.Set(btnBack.onClick, OnClick_Back);
        EventDelegate.Set(btnLanguage.onClick, OnClick_Language);
        EventDelegate.Set(btnSaveLoad.onClick, OnClick_SaveLoad);
        EventDelegate.Set(btnRestore.onClick, OnClick_Restore);
        EventDelegate.Set(btnLogin.onClick, OnClick_Login);
        EventDelegate.Set(btnLogout.onClick, OnClick_Logout);
    }

    public override void Enter()
    {
        base.Enter();

        SetLoginState();

        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.ChangeScene, Qualetro.SceneType.Option);
    }

    void SetLoginState()
    {
        bool loggedIn = GameManager.instance.IsSocialLoggedIn();

        btnLogin.gameObject.SetActive(!loggedIn);
        btnLogout.gameObject.SetActive(loggedIn);
    }

    void OnClick_Back()
    {
        GameManager.instance.ChangeTo(Qualetro.SceneType.title);
    }

    void OnClick_Language()
    {
        GameManager.instance.OpenPopup(Qualetro.PopupType.language);
    }

    void OnClick_SaveLoad()
    {
        GameManager.instance.OpenPopup(Qualetro.PopupType.selectSaveLoad);
    }

    /// <summary>
    /// Like a shop item, restoring needs the network and a finished store set-up; otherwise the
    /// player is told purchases are unavailable. A successful restore opens the restore-done popup.
    /// </summary>
    void OnClick_Restore()
    {
        if (GameManager.instance.CanPurchase() == false)
        {
            GameManager.instance.OpenNotice(Localization.Get("PS_UI_0184", true));
            return;
        }

        GameManager.instance.RestorePurchases();
    }

    /// <summary>
    /// The buttons change only when the service answers; a sign-in that never answers leaves them as
    /// they are.
    /// </summary>
    void OnClick_Login()
    {
        GameManager.instance.LoginSocial((bool _success) => {
            SetLoginState();
        });
    }

    void OnClick_Logout()
    {
        GameManager.instance.LogoutSocial((bool _success) => {
            SetLoginState();
        });
    }
}
