/*
 * Runs the base wrap layout, then notifies onWrapContent listeners.
 */
using UnityEngine;

public class CustomWrapContent : UIWrapContent
{
    public System.Action onWrapContent = () => { };

    public override void WrapContent()
    {
        base.WrapContent();

        onWrapContent();
    }
}
