/*
 * After an immediate first check, polls once a second whether the stored run date is still today
 * and dispatches NextDay when it is not. Checks are skipped until NTP time has synchronized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualetro;

public class NextDayChecker : SingletonMB<NextDayChecker>
{
    public void Init()
    {
        Check();

        StartCoroutine(CheckCoroutine());
    }

    void Check()
    {
        if (!NtpDateTime.instance.DateSynchronized) return;

        var isToday = TimeUtil.IsToday(UserStorage.RunTimeYear, UserStorage.RunTimeDay);
        if(!isToday)
        {
            // Dispatched on every poll for as long as the stored date stays old.
            EventBusSystem.EventBus.Dispatch(GameEventType.NextDay);
        }
    }

    IEnumerator CheckCoroutine()
    {
        while (true)
        {
            Check();

            yield return new WaitForSeconds(1.0f);
        }
    }
}
