/// <summary>
/// Pause popup that keeps the base pause behavior unchanged.
/// </summary>
public class PanelPauseDailyPuzzle : PanelPauseBase
{
}
