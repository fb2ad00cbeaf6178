/*
 * A scroll-list cell for one stage. SetData fills the number label, the lock and the earned stars
 * from a Data record. A tap hands the cell's WrapIndex and data back to scrollView.OnClick_Item.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageScrollViewItem : ScrollViewItemBase
{
    public new class Data : ScrollViewItemBase.DataBase
    {
        public int stageID;
        public int stageNumber;
        public bool locked;
        public int starNum;

        public Data(int _dataID) : base(_dataID)
        {

        }
    }

    [SerializeField] private UIButton btnStage;
    [SerializeField] private UILabel lblStage;
    [SerializeField] private GameObject lockObj;
    [SerializeField] private List<GameObject> stars;

    private void Awake()
    {
        // Set clears the button's earlier callbacks, so only this handler runs on a click.
        EventDelegate.Set(btnStage.onClick, new EventDelegate.Callback(OnClick_Stage));
    }

    /// <summary>
    /// A locked stage shows the lock instead of its number and stars, and its button takes no taps.
    /// </summary>
    public override void SetData(DataBase _data)
    {
        base.SetData(_data);

        // Callers must pass a StageScrollViewItem.Data here, because any other type gives null.
        Data realData = _data as StageScrollViewItem.Data;

        lblStage.text = realData.stageNumber.ToString();
        lblStage.gameObject.SetActive(!realData.locked);
        lockObj.SetActive(realData.locked);
        btnStage.isEnabled = !realData.locked;

        for (int i = 0; i < stars.Count; i++)
        {
            // Stars light from the first one on. With starNum 2 and three stars, indices 0 and 1
            // show and index 2 hides. A locked stage hides all of them.
            stars[i].SetActive(!realData.locked && i < realData.starNum);
        }
    }

    private void OnClick_Stage()
    {
        scrollView.OnClick_Item(WrapIndex, data);
    }
}
