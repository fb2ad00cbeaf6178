/*
 * Scroll view for picking a player, built from pages of up to three player ids. It caches the
 * current player when enabled, follows selection changes through button callbacks, and writes the
 * choice back to UserStorage when disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerScrollView : ScrollViewBase
{
    private PlayerSelectButton curSelectedItem;
    private int curPlayerID;
    private readonly int PLAYER_COUNT_PER_VIEW = 3;

    public void SetDatas()
    {
        List<ScrollViewItemBase.DataBase> datas = GetDatas();
        SetDataList(datas);
        // Needs at least one player id, because it reads datas[0].
        SortToShowPerfectly(datas[0].dataID);
    }

    public int GetCurPlayerID()
    {
        return curPlayerID;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        curPlayerID = UserStorage.CurPlayer;
        curSelectedItem = null;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Writes storage only when the selection changed.
        if(curPlayerID != UserStorage.CurPlayer)
        {
            UserStorage.CurPlayer = curPlayerID;
        }
    }

    private List<ScrollViewItemBase.DataBase> GetDatas()
    {
        List<ScrollViewItemBase.DataBase> itemList = new List<ScrollViewItemBase.DataBase>();
        PlayerScrollViewItem.Data data = null;
        List<int> playerIdList = GameManager.instance.GetPlayerIdListForSelectOrder();

        // Each page's data ID is its start index; seven ids give pages 0, 3 and 6 holding three,
        // three and one id.
        for(int i=0; i<playerIdList.Count; i+= PLAYER_COUNT_PER_VIEW)
        {
            data = new PlayerScrollViewItem.Data(i);
            data.scrollView = this;
            data.onSelect = OnSelectItem;

            for(int j=i, loopTo=i+PLAYER_COUNT_PER_VIEW; j<loopTo; j++)
            {
                if(playerIdList.Count <= j)
                {
                    break;
                }

                data.playerIdList.Add(playerIdList[j]);
            }
            
            itemList.Add(data);
        }

        return itemList;
    }

    private bool CheckOpenFirst()
    {
        return null == curSelectedItem;
    }

    private void OnSelectItem(PlayerSelectButton _item)
    {
        // On the first callback, usually from the button that already shows the current player's
        // mark, that button is only recorded.
        if(CheckOpenFirst())
        {
            curSelectedItem = _item;
        }

        int itemID = _item.GetPlayerID();
        if(itemID == curPlayerID)
        {
            return;
        }

        // This is set before SetSelectMark because that call comes back into this method and must
        // hit the early return above.
        curPlayerID = itemID;

        if(null != curSelectedItem)
        {
            curSelectedItem.SetSelectMark(curPlayerID);
        }
        curSelectedItem = _item;
        curSelectedItem.SetSelectMark(curPlayerID);
    }
}
