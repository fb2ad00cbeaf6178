/*
 * Animates a label counting from its current value to a target, one step per frame. Plus adds to
 * the running target and restarts the animation. Increases can pause briefly at listed milestone
 * values, while decreases run straight through, and onEnd fires once the shown value reaches the
 * target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NumberPlusActor : MonoBehaviour
{
    [SerializeField] UILabel lblNumber;

    float from = 0.0f;
    /// <summary>
    /// Accumulates across Plus calls, so a Plus issued mid-animation counts on from cur toward the
    /// combined target.
    /// </summary>
    float to = 0.0f;
    float cur = 0.0f;

    float duration;
    readonly float DELAY = 0.5f;
    readonly float DEFAULT_DURATION = 0.8f;

    System.Action onEnd = () => { };

    Coroutine coroutineUpdateNumber;

    public void Init(float _from)
    {
        from = _from;
        to = from;
        cur = from;

        SetNumberDirectly(cur);
    }

    public void Plus(float _plusNum)
    {
        Plus(_plusNum, DEFAULT_DURATION, () => { });
    }

    public void Plus(float _plusNum, System.Action _onEnd)
    {
        Plus(_plusNum, DEFAULT_DURATION, _onEnd);
    }

    public void Plus(float _plusNum, float _duration, System.Action _onEnd)
    {
        Plus(_plusNum, _duration, null, _onEnd);
    }

    public void Plus(float _plusNum, float _duration, List<int> _delayNums, System.Action _onEnd)
    {
        // The earlier animation halts without its onEnd being called; that callback is replaced
        // just below.
        Stop();

        to += _plusNum;
        duration = _duration;
        onEnd = _onEnd;

        // Zero takes the increasing path; with cur already at to, that coroutine calls onEnd on
        // its first pass.
        if (0.0f <= _plusNum)
        {
            coroutineUpdateNumber = StartCoroutine(UpdatePlus(_delayNums));
        }
        else
        {
            coroutineUpdateNumber = StartCoroutine(UpdateMinus());
        }
    }

    public void Stop()
    {
        if (null != coroutineUpdateNumber)
        {
            StopCoroutine(coroutineUpdateNumber);
        }
    }

    public void SetNumberDirectly(float _num)
    {
        // Rounds to the nearest integer and adds group separators; in a culture that uses commas,
        // 1234.6 shows as 1,235.
        lblNumber.text = string.Format("{0}", Mathf.RoundToInt(_num).ToString("N0"));
    }

    public float GetCurNumber()
    {
        return cur;
    }

    IEnumerator UpdatePlus(List<int> _delayNums)
    {
        // The step is fixed from the deltaTime of the frame that starts the coroutine. With 0.8 s
        // at 0.02 s per frame there are 40 steps, so adding 400 moves 10 per frame, and later
        // frame-rate changes stretch or shorten the run.
        float _step = ((to - cur) / (duration / Time.deltaTime));
        
        var _delay = false;
        var _delayNumIndex = -1;
        if (null != _delayNums)
        {
            // Finds the first milestone above the current value; when none is above, milestones
            // are dropped for this run.
            for (int i = 0; i < _delayNums.Count; i++)
            {
                if (cur < _delayNums[i])
                {
                    _delayNumIndex = i;
                    break;
                }
            }

            if (-1 == _delayNumIndex)
            {
                _delayNums = null;
            }
        }

        while (true)
        {
            if (cur == to)
            {
                onEnd();
                break;
            }
            
            cur += _step;
            // Reaching a milestone snaps cur onto it and pauses DELAY seconds; after the last
            // milestone, pausing is switched off.
            if (null != _delayNums && _delayNums[_delayNumIndex] <= cur)
            {
                cur = _delayNums[_delayNumIndex];
                _delay = true;

                if (_delayNumIndex == _delayNums.Count - 1)
                {
                    _delayNums = null;
                }
                else
                {
                    _delayNumIndex++;
                }
            }

            // Overshoot is clamped so the cur == to test ends the loop on the next frame.
            if (to < cur)
            {
                cur = to;
            }

            SetNumberDirectly(cur);

            if (_delay)
            {
                yield return new WaitForSeconds(DELAY);
                _delay = false;
            }
            
            yield return null;
        }
    }

    IEnumerator UpdateMinus()
    {
        float _step = ((to - cur) / (duration / Time.deltaTime));

        while (true)
        {
            if (cur == to)
            {
                onEnd();
                break;
            }

            // A step that passes the target is clamped to it, so the next frame calls onEnd.
            if (to < cur)
            {
                cur += _step;
            }
            if (cur < to)
            {
                cur = to;
            }

            SetNumberDirectly(cur);

            yield return null;
        }
    }
}
