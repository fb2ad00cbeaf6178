using UnityEngine;

/// <summary>
/// Base for every screen. SceneChanger keeps one per SceneType, runs Init once at start-up and then
/// Show and Enter on entry, Exit and Hide on leaving.
/// </summary>
public abstract class SceneBase : MonoBehaviour
{
    public abstract Qualetro.SceneType GetSceneType();

    public virtual void Init()
    {

    }

    public virtual void Enter()
    {

    }

    public virtual void Exit()
    {

    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
