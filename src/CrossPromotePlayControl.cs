/*
 * Counts ClearLevel events from the event bus and permits a cross-promotion only once five have
 * arrived. HandleCrossPromotion then marks it as showing and restarts the count. Init must run
 * first to subscribe and to initialise the shared CrossPromoteControl.
 */
using Qualetro.EventBusSystem;
using UnityEngine;

public class CrossPromotePlayControl : MonoBehaviour
{
    [SerializeField] CrossPromoteControl crossPromote = null;

    readonly int STAGE_COUNT_FOR_PLAYING = 5;

    int clearStageNum = 0;
    bool showVideo = false;
    bool isShowing = false;

    public void Init()
    {
        EventBus.Subscribe<Qualetro.GameEventType>(OnGameEvent);
        crossPromote.Init();
    }

    public void HandleCrossPromotion(Vector2 _pos)
    { 
        if (CanPlay() == false)
            return;

        isShowing = true;
        clearStageNum = 0;
    }

    public bool IsCrossPromotionShowing()
    {
        return isShowing;
    }

    public void ShowCrossPromotion(Vector2 _pos)
    { 
        crossPromote.SetVideoPosition(_pos);
        crossPromote.ShowVideo();
    }

    public void HideCrossPromotion()
    {
        isShowing = false;
    }

    public void Pause()
    {
    }

    public void Resume()
    {
    }

    bool CanPlay()
    {
        // With the threshold of 5, the first four clears return false and the fifth returns true;
        // the count keeps rising past 5 until HandleCrossPromotion resets it.
        if (STAGE_COUNT_FOR_PLAYING <= clearStageNum)
            return true;
        return false;
    }

    void OnGameEvent(Qualetro.GameEventType _e)
    {
        if (_e == Qualetro.GameEventType.ClearLevel) 
        {
            ++clearStageNum;
        }
    }
}
