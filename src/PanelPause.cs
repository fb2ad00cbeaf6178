/*
 * Pause popup whose exit also dispatches the return-to-stage-select event.
 */
using Qualetro;
using UnityEngine;

public class PanelPause : PanelPauseBase
{
    protected override void OnClick_Exit()
    {
        base.OnClick_Exit();

        EventBusSystem.EventBus.Dispatch(GameEventType.GotoStageSelectFromPause);
    }
}
