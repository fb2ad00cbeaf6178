/*
 * One page of the player scroll view. Its Data carries up to three player ids plus the owning view
 * and the selection callback, and SetData shows one button per id.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerScrollViewItem : ScrollViewItemBase
{
    public new class Data : ScrollViewItemBase.DataBase
    {
        public PlayerScrollView scrollView;
        public List<int> playerIdList = new List<int>();
        public System.Action<PlayerSelectButton> onSelect = (PlayerSelectButton _button) => { };

        public Data(int _dataID) : base(_dataID)
        {

        }
    }

    [SerializeField] private List<PlayerSelectButton> playerSelectButtons;

    private Data realData;

    public override void SetData(DataBase _data)
    {
        base.SetData(_data);

        realData = _data as PlayerScrollViewItem.Data;
        // Every button is hidden first so a short last page leaves its spare slots hidden.
        for(int i=0; i<playerSelectButtons.Count; i++)
        {
            playerSelectButtons[i].gameObject.SetActive(false);
        }

        for(int i=0; i<realData.playerIdList.Count; i++)
        {
            playerSelectButtons[i].gameObject.SetActive(true);
            // Passing the view's current player lets the matching button show its mark.
            playerSelectButtons[i].Set(realData.playerIdList[i], realData.scrollView.GetCurPlayerID(), realData.onSelect);
        }
    }
}
