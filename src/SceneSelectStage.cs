using UnityEngine;

/// <summary>
/// Stage select for GlobalData.CurStageType, which SceneChanger.ChangeToSelectStage sets before the
/// change. The list is rebuilt on each entry, so stages cleared or unlocked since show at once.
/// </summary>
public class SceneSelectStage : SceneBase
{
    [SerializeField]
    UIButton        btnBack;

    [SerializeField]
    PanelSelectStage panelSelectStage;

    public override Qualetro.SceneType GetSceneType()
    {
        return Qualetro.SceneType.SelectStage;
    }

    public override void Init()
    {
        base.Init();

        EventDelegate.Set(btnBack.onClick, OnClick_Back);
    }

    public override void Enter()
    {
        base.Enter();

        panelSelectStage.Init();

        Qualetro.EventBusSystem.EventBus.Dispatch(Qualetro.GameEventType.ChangeScene, Qualetro.SceneType.SelectStage);
    }

    void OnClick_Back()
    {
        GameManager.instance.ChangeTo(Qualetro.SceneType.SelectLevel);
    }
}
