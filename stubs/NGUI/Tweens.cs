// Stand-in for NGUI's UITweener with TweenPosition, TweenScale and TweenAlpha: a played tweener waits
// its delay, runs its duration over frames, applies its end value, disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float factor = 0f;
    private float direction = 1f;
    private float wait = 0f;
    private bool started = false;

    public void PlayForward()
    {
        Play(1f);
    }

    public void PlayReverse()
    {
        Play(-1f);
    }

    /// <summary>A stopped tweener starts again from its delay; a running one only turns round.</summary>
    private void Play(float _direction)
    {
        direction = _direction;
        if (!enabled)
        {
            started = false;
            enabled = true;
        }
    }

    /// <summary>Back to the start of the current direction: 0 forward, 1 in reverse.</summary>
    public void ResetToBeginning()
    {
        started = false;
        factor = direction < 0f ? 1f : 0f;
        Sample(factor);
    }

    public void SetOnFinished(EventDelegate.Callback _callback)
    {
        EventDelegate.Set(onFinished, _callback);
    }

    protected virtual void Update()
    {
        float _delta = Time.deltaTime;
        if (!started)
        {
            started = true;
            wait = delay;
            _delta = 0f;
        }

        if (0f < wait)
        {
            wait -= _delta;
            if (0f < wait)
            {
                return;
            }
            _delta = -wait;
            wait = 0f;
        }

        factor += 0f < duration ? direction * _delta / duration : direction;
        if ((0f < direction && 1f <= factor) || (direction < 0f && factor <= 0f))
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor);
            enabled = false;
            started = false;
            EventDelegate.Execute(onFinished);
            return;
        }

        Sample(factor);
    }

    /// <summary>Applies the value at this point of the tween (0 = from, 1 = to).</summary>
    protected abstract void Sample(float _factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void Sample(float _factor)
    {
        value = Vector3.Lerp(from, to, _factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float _factor)
    {
        transform.localScale = Vector3.Lerp(from, to, _factor);
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public float value = 1f;

    protected override void Sample(float _factor)
    {
        value = Mathf.Lerp(from, to, _factor);
    }
}
