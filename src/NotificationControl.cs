using Qualetro;

/// <summary>
/// Asks the player once whether notifications may be sent, and keeps the answer.
/// </summary>
public class NotificationControl : SingletonMB<NotificationControl>
{
    public void Init()
    {

    }

    /// <summary>
    /// A step of the stage-clear chain: _onEnd runs once the popup closes, or at once when the
    /// player was already asked. PanelNotification marks the question asked as it opens.
    /// </summary>
    public void HandleNotification(System.Action _onEnd)
    {
        if (UserStorage.ShowNotificationPanel)
        {
            _onEnd.Invoke();
            return;
        }

        PanelNotification panel = GameManager.instance.OpenPopup(PopupType.notification, () => { _onEnd.Invoke(); }) as PanelNotification;
        panel.Set((bool _agree) => { UserStorage.Notification = _agree; });
    }
}
