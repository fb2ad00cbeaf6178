// Stand-in for NGUI's UIButton and UICamera: a tap reaches an object's components as an "OnClick" message.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private bool clickable = true;

    /// <summary>A disabled button takes no taps.</summary>
    public bool isEnabled
    {
        get { return clickable && enabled; }
        set { clickable = value; }
    }

    public void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera
    {
        get { return Camera.main; }
    }

    /// <summary>
    /// Host call: a tap on the object, as NGUI's camera delivers it. Inactive objects and disabled
    /// buttons are not hit; otherwise every component of the object gets "OnClick".
    /// </summary>
    public static void Tap(GameObject go)
    {
        if (null == go || !go.activeInHierarchy)
        {
            return;
        }

        UIButton _button = go.GetComponent<UIButton>();
        if (null != _button && !_button.isEnabled)
        {
            return;
        }

        go.SendMessage("OnClick");
    }
}
