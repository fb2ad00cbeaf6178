/*
 * Defines an empty popup with no behaviour beyond PopupBase.
 */
using UnityEngine;
using Qualetro;

public class PanelTest : PopupBase {
    public PanelTest () {
    }
}
