using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One item per stage of GlobalData.CurStageType, with its stars and lock from TableStage. A tap on
/// an open stage starts it.
/// </summary>
public class StageScrollView : ScrollViewBase
{
    private bool initialized = false;

    /// <summary>
    /// Runs on every entry to stage select. The base Init builds a new item pool each time it runs,
    /// and the items already shown belong to the old one, so it runs only the first time; after that
    /// only the list is rebuilt, from the top.
    /// </summary>
    public new void Init()
    {
        if (!initialized)
        {
            base.Init();
            initialized = true;
        }

        SetDataList(GetDatas(), true);
    }

    public override void OnClick_Item(int _itemRealIndex, ScrollViewItemBase.DataBase _data)
    {
        StageScrollViewItem.Data data = _data as StageScrollViewItem.Data;

        GameManager.instance.ChangeToGame(data.stageID);
    }

    /// <summary>
    /// Stage ids run without gaps from the mode's start id to its end id, so the data id is the
    /// stage's position in the mode, e.g. 0 for the first stage.
    /// </summary>
    private List<ScrollViewItemBase.DataBase> GetDatas()
    {
        List<ScrollViewItemBase.DataBase> dataList = new List<ScrollViewItemBase.DataBase>();
        Qualetro.ModeType mode = GlobalData.CurStageType;
        TablePuzzle tablePuzzle = SingletonMB<TablePuzzle>.instance;
        TableStage tableStage = SingletonMB<TableStage>.instance;

        int startStageID = tablePuzzle.GetStartStageId(mode);
        int endStageID = tablePuzzle.GetEndStageID(mode);
        for (int stageID = startStageID; stageID <= endStageID; stageID++)
        {
            StageScrollViewItem.Data data = new StageScrollViewItem.Data(stageID - startStageID);
            data.stageID = stageID;
            data.stageNumber = tablePuzzle.GetStageNumber(mode, stageID);
            data.locked = tableStage.IsLocked(mode, stageID);
            data.starNum = tableStage.GetStarNum(mode, stageID);

            dataList.Add(data);
        }

        return dataList;
    }
}
