/*
 * Stage selection panel, not a popup, whose Init shows the current stage type name and initializes
 * the stage scroll view.
 */
using Qualetro;
using UnityEngine;

public class PanelSelectStage : MonoBehaviour
{
    [SerializeField]
    private UILabel lblLevel;

    [SerializeField]
    private StageScrollView stageScrollView;

    public void Init()
    {
        lblLevel.text = GlobalData.CurStageType.ToString();

        stageScrollView.Init();
    }
}
