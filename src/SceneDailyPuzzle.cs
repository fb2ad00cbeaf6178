using UnityEngine;

/// <summary>
/// Daily puzzle screen; it hands its steps to the daily puzzle controller.
/// </summary>
public class SceneDailyPuzzle : SceneBase
{
    [SerializeField]
    DailyPuzzleController dailyPuzzleController;

    public override Qualetro.SceneType GetSceneType()
    {
        return Qualetro.SceneType.DailyPuzzle;
    }

    public override void Init()
    {
        base.Init();

        dailyPuzzleController.Init();
    }

    public override void Enter()
    {
        base.Enter();

        dailyPuzzleController.Enter();

        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.ChangeScene, Qualetro.SceneType.DailyPuzzle);
    }

    /// <summary>
    /// The controller's Exit puts back the stage type that its Enter replaced with daily.
    /// </summary>
    public override void Exit()
    {
        base.Exit();

        dailyPuzzleController.Exit();
    }
}
