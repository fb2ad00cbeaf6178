using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of tabs; choosing one marks it, shows its page and tells onClickTab the tab index.
/// </summary>
public class TabView : MonoBehaviour
{
    /// <summary>
    /// The list index is the tab index that Click_Tab and onClickTab use.
    /// </summary>
    [SerializeField]
    private List<TabBTN> tabs;

    public System.Action<int> onClickTab = (int _tabIndex) => { };

    /// <summary>
    /// No tab is chosen until the first Click_Tab.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].Init(this, i);
        }
    }

    public void Click_Tab(int _tabIndex)
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].SetState(i == _tabIndex);
        }

        onClickTab(_tabIndex);
    }
}
