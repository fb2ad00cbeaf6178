/*
 * A popup type with no members of its own; everything it does comes from PopupBase.
 */
using UnityEngine;

public class PanelLoading : PopupBase
{
}
