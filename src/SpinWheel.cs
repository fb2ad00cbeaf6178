using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reward wheel. Play spins it until SelectRandomly picks a slot by weight, slows the wheel down onto
/// it and reports the slot's item id and count. Item ids are PuzzleRewardType values (Hint 0,
/// Coin 1), because the star reward popup casts them straight to that enum.
/// </summary>
public class SpinWheel : MonoBehaviour
{
    [Serializable]
    private class Slot
    {
        public int itemId;
        public int count;
        public int weight;
    }

    [SerializeField]
    private Transform wheel;

    /// <summary>
    /// Slot i is under the pointer when the wheel has turned i slot widths from its start.
    /// </summary>
    [SerializeField]
    private List<Slot> slots;

    private readonly float SPIN_SPEED = 720.0f;     // 초당 회전 각도
    private readonly float STOP_DURATION = 1.0f;
    private readonly string SOUND_SPIN_CLICK = "SFX_SpinClick";

    private float angle = 0.0f;

    public void Init()
    {
        SetAngle(0.0f);
    }

    public void Play()
    {
        StopAllCoroutines();
        StartCoroutine(Spin_Coroutine());
    }

    public void SelectRandomly(Action<int, int> _onSelected)
    {
        StopAllCoroutines();

        int index = Qualetro.MathUtil.GetRandom(slots.ConvertAll((Slot e) => e.weight), 0);

        StartCoroutine(Stop_Coroutine(index, _onSelected));
    }

    private IEnumerator Spin_Coroutine()
    {
        while (true)
        {
            SetAngle(angle + SPIN_SPEED * Time.deltaTime);

            yield return null;
        }
    }

    /// <summary>
    /// Turns at least once more, easing out, and stops with the chosen slot under the pointer.
    /// </summary>
    private IEnumerator Stop_Coroutine(int _index, Action<int, int> _onSelected)
    {
        float from = angle;
        float way = _index * GetSlotAngle() - from % 360.0f;
        if (way < 0.0f)
        {
            way += 360.0f;
        }
        float to = from + 360.0f + way;

        float time = 0.0f;
        while (time < STOP_DURATION)
        {
            time += Time.deltaTime;

            float rate = 1.0f - Mathf.Clamp01(time / STOP_DURATION);
            SetAngle(Mathf.Lerp(from, to, 1.0f - rate * rate));

            yield return null;
        }

        _onSelected(slots[_index].itemId, slots[_index].count);
    }

    private float GetSlotAngle()
    {
        return 360.0f / slots.Count;
    }

    /// <summary>
    /// Clicks each time the pointer passes into the next slot.
    /// </summary>
    private void SetAngle(float _angle)
    {
        if (Mathf.FloorToInt(_angle / GetSlotAngle()) != Mathf.FloorToInt(angle / GetSlotAngle()))
        {
            AudioController.Play(SOUND_SPIN_CLICK);
        }

        angle = _angle;
        wheel.localRotation = Quaternion.Euler(0.0f, 0.0f, -angle);
    }
}
