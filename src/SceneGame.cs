using UnityEngine;

/// <summary>
/// Puzzle screen; it hands its steps to the game controller. The controller's Init runs inside
/// SceneChanger.Init, so the board size it sets is ready before IngameCoinControl.Init reads it.
/// </summary>
public class SceneGame : SceneBase
{
    [SerializeField]
    GameController  gameController;

    public override Qualetro.SceneType GetSceneType()
    {
        return Qualetro.SceneType.Game;
    }

    public override void Init()
    {
        base.Init();

        gameController.Init();
    }

    public override void Enter()
    {
        base.Enter();

        gameController.Enter();

        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.ChangeScene, Qualetro.SceneType.Game);
    }

    public override void Exit()
    {
        base.Exit();

        gameController.Exit();
    }
}
