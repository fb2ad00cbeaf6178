/*
 * Reports its configured language string to a caller-supplied callback when its button is clicked;
 * Init must run first to hook the button.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
    [SerializeField] private UIButton btnLanguage;
    [SerializeField] private string language = string.Empty;
    private System.Action<string> onClick = (string _language) => { };

    public void Init(System.Action<string> _onClick)
    {
        onClick = _onClick;
        // Set replaces any earlier click handlers with this one.
        EventDelegate.Set(btnLanguage.onClick, new EventDelegate.Callback(OnClickBtn));
    }

    public string GetLanguage()
    {
        return language;
    }

    private void OnClickBtn()
    {
        onClick(language);
    }
}
