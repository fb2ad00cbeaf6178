/// <summary>
/// Popup type that adds no behavior beyond PopupBase.
/// </summary>
public class PanelSolve : PopupBase
{
}
