/*
 * Keeps game-wide state in static properties: the current stage mode and ID, a coin-insert flag,
 * and the block theme.
 */
using Qualetro;

public static class GlobalData
{
    static BlockTheme blockTheme = BlockTheme.none;
    public static ModeType CurStageType { get; set; }
    public static int CurStageID { get; set; }
    public static BlockTheme BlockTheme 
    {
        get => blockTheme;
        set 
        {
            // Setting the same theme again dispatches no ChangeBlockTheme event.
            if (blockTheme != value)
            {
                blockTheme = value;

                EventBusSystem.EventBus.Dispatch(GameEventType.ChangeBlockTheme, BlockTheme);
            }
        } 
    }

    static bool canPutCoin = true;
    public static bool CanPutCoin 
    {
        get => canPutCoin;
        set => canPutCoin = value;
    }
}
