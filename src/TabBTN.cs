using UnityEngine;

/// <summary>
/// One tab of a TabView. Its button asks the view to choose it; the chosen state shows the selected
/// mark and the tab's page.
/// </summary>
public class TabBTN : MonoBehaviour
{
    [SerializeField]
    private UIButton btnTab;

    [SerializeField]
    private GameObject selectedObj;

    [SerializeField]
    private GameObject contents;

    private TabView tabView;
    private int tabIndex;

    public virtual void Init(TabView _tabView, int _tabIndex)
    {
        tabView = _tabView;
        tabIndex = _tabIndex;

        EventDelegate.Set(btnTab.onClick, OnClick_Tab);
    }

    public virtual void SetState(bool _clicked)
    {
        selectedObj.SetActive(_clicked);
        contents.SetActive(_clicked);
    }

    private void OnClick_Tab()
    {
        tabView.Click_Tab(tabIndex);
    }
}
