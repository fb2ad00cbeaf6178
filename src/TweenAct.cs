/*
 * Plays every UITweener under this object together and calls a callback once, when the tweener
 * with the largest duration plus delay finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class TweenAct : MonoBehaviour
{
    private System.Action onEnd = () => { }; 
    private List<UITweener> tweeners;

    public void Play(System.Action _onEnd)
    {
        onEnd = _onEnd;
        for(int i=0; i<tweeners.Count; i++)
        {
            // Rewinds each tweener first so a replay starts from the beginning values.
            tweeners[i].ResetToBeginning();
            tweeners[i].PlayForward();
        }
    }

    void Awake()
    {
        InitTweeners();
    }

    private void InitTweeners()
    {
        // Collects tweeners on this object and on its children. At least one is required, because
        // GetLongestTweener reads index 0.
        tweeners = new List<UITweener>(GetComponentsInChildren<UITweener>());
        UITweener longestTweener = GetLongestTweener(tweeners);
        EventDelegate.Set(longestTweener.onFinished, new EventDelegate.Callback(OnEndAct));
    }
    
    private UITweener GetLongestTweener(List<UITweener> _tweeners)
    {
        UITweener longestTweener = _tweeners[0];
        float longestDurationSum = 0;
        float durationSum = 0;
        for(int i=0; i<_tweeners.Count; i++)
        {
            durationSum = _tweeners[i].duration + _tweeners[i].delay;
            // The strict comparison keeps the earlier tweener on ties; sums of 1.5, 2 and 2 pick
            // the second one.
            if(longestDurationSum < durationSum)
            {
                longestTweener = _tweeners[i];
                longestDurationSum = durationSum;
            }
        }
        return longestTweener;
    }

    private void OnEndAct()
    {
        onEnd();
    }
}
