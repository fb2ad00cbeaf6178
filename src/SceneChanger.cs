/*
 * Switches between SceneBase objects within the loaded Unity scene by opening the transition popup
 * and, in its callback, exiting and hiding the current scene before showing and entering the new
 * one. Stage and mode values are written to GlobalData or UserStorage before a change so the
 * entered scene can read them. ChangeToLobby instead loads the PP_Lobby Unity scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{
    /// <summary>
    /// Each scene's position must match its SceneType value, since ChangeTo indexes this list by
    /// the enum.
    /// </summary>
    [SerializeField] System.Collections.Generic.List<SceneBase> scenes;

    private SceneBase prevScene = null;
    private SceneBase curScene = null;

    public void Init()
    {
        for (int i = 0; i < scenes.Count; ++i)
        {
            scenes[i].Init();
            scenes[i].Hide();
        }
    }

    public Qualetro.SceneType GetCurSceneType()
    {
        if (null == curScene)
        {
            return Qualetro.SceneType.none;
        }

        return curScene.GetSceneType();
    }

    public void ChangeTo(Qualetro.SceneType _type)
    {
        ChangeTo(scenes[(int)_type]);
    }

    public void ChangeToPrev()
    {
        // prevScene is set only once a second scene has been entered.
        if (null == prevScene)
        {
            return;
        }

        ChangeTo(prevScene);
    }

    public static void ChangeToLobby()
    {
        ChangeTo("PP_Lobby");
    }

    public void ChangeToSelectStage(Qualetro.ModeType _stageType)
    {
        GlobalData.CurStageType = _stageType;
        ChangeTo(Qualetro.SceneType.SelectStage);
    }

    public void ChangeToGame(int _stageID)
    {
        GlobalData.CurStageID = _stageID;
        UserStorage.CurStageType = (int)GlobalData.CurStageType;
        ChangeTo(Qualetro.SceneType.Game);
    }

    public void ChangeToDailyPuzzle()
    {
        GlobalData.CurStageType = Qualetro.ModeType.daily;
        ChangeTo(Qualetro.SceneType.DailyPuzzle);
    }

    private void ChangeTo(SceneBase _scene)
    {
        PanelTransition popupTransition = GameManager.instance.OpenPopup(Qualetro.PopupType.transition) as PanelTransition;
        if (null == popupTransition)
        {
            // When no PanelTransition comes back, the change is dropped and the current scene
            // stays.
            return;
        }

        popupTransition.Set(delegate
        {
            if (null != curScene)
            {
                // The outgoing scene becomes prevScene, so repeated ChangeToPrev calls toggle
                // between the last two scenes.
                prevScene = curScene;
                prevScene.Exit();
                prevScene.Hide();
            }

            curScene = _scene;
            curScene.Show();
            curScene.Enter();
        });
    }

    private static void ChangeTo(string _scene)
    {
        SceneManager.LoadScene(_scene);

        // Frees assets that are no longer referenced and forces a garbage collection after
        // requesting the load.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
