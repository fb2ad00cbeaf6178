/*
 * Runs a polling loop every 0.1 seconds that broadcasts the seconds left until the next daily
 * puzzle opens. Once that moment passes, the loop opens the puzzle, advances the day, resets the
 * index and stores the next open date. Init must be called before TurnOn, which otherwise does
 * nothing.
 */
using UnityEngine;
using System;
using Qualetro.EventBusSystem;
using System.Collections;

public class DailyPuzzleChecker : MonoBehaviour
{
    [SerializeField] bool test = false;

    bool init = false;
    Coroutine checker = null;
    DateTime nextOpenDate;

    public void Init()
    {
        init = true;
    }

    public void TurnOn()
    {
        if (init == false)
            return;

        checker = StartCoroutine(Check());
    }

    public void TurnOff()
    {
        if (checker != null)
        {
            StopCoroutine(checker);
            checker = null;
        }
    }

    void SendEventRemainTime(DateTime _nextOpenDate, DateTime _now)
    {
        float sec = TimeUtil.Diff(_nextOpenDate, _now);
        // Clamped so listeners never see a negative countdown, for example when the open time
        // passed between checks.
        if (sec < 0)    sec = 0;
        EventBus.Dispatch(Qualetro.GameEventType.RemainTimeToNextDailyPuzzleOpen, sec);
    }

    DateTime GetNextOpenDate(DateTime _now)
    {
        // With test set, the next opening is ten seconds after now instead of the start of the
        // next day.
        if (test)
            return _now.AddSeconds(10d);

        return TimeUtil.GetTomorrowBegin(_now); 
    }
    
    IEnumerator Check()
    {
        nextOpenDate = Convert.ToDateTime(UserStorage.NextDailyPuzzleOpenDate);

        while (true)
        {
            DateTime now = GetNow();
            SendEventRemainTime(nextOpenDate, now);

            if (TimeUtil.IsOver(now, nextOpenDate))
            {
                UserStorage.DailyPuzzleOpen = true;
                UserStorage.CurDailyDay++;
                UserStorage.CurDailyIndex = DailyPuzzleController.DAILY_FIRST_INDEX;
                // Computed from now rather than from the old date, so after a long gap the next
                // opening still lies ahead.
                nextOpenDate = GetNextOpenDate(now);
                UserStorage.NextDailyPuzzleOpenDate = nextOpenDate.ToShortDateString();
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
            nextOpenDate = GetNextOpenDate(TimeUtil.Now);
    }

    DateTime GetNow()
    {
        return TimeUtil.Now;
    }
}
