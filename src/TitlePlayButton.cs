/*
 * Title screen play button. Init hooks the click to switch to the level-select scene, and Set
 * refreshes the attached level mark.
 */
using UnityEngine;

public class TitlePlayButton : MonoBehaviour
{
    [SerializeField] private LevelMark levelMark;
    [SerializeField] private UIButton btnPlay;

    public void Init()
    {
        EventDelegate.Set(btnPlay.onClick, new EventDelegate.Callback(OnClick_Play));
    }

    public void Set()
    {
        levelMark.Set();
    }

    private void OnClick_Play()
    {
        GameManager.instance.ChangeTo(Qualetro.SceneType.SelectLevel);
    }
}
