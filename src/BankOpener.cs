/*
 * Decides, after a game is cleared, whether to show the bank popup, and calls _onClose exactly
 * once: either right away or when the bank popup closes. Only perfect results can open it. The
 * conditions are the first bank ever, enough perfects within the current period, or
 * OPEN_CALL_COUNT perfect calls since the last opening.
 */
using System;
using UnityEngine;
using Qualetro;

public class BankOpener : MonoBehaviour
{
    readonly int OPEN_CALL_COUNT = 3;
    /// <summary>
    /// Static, so the count is shared by every instance and survives for the life of the process;
    /// it is reset only when the bank opens.
    /// </summary>
    static int callCount = 0;

    public void Open(GameClearResult _gameResult, Action _onClose)
    {
        if (_gameResult != GameClearResult.perfect)
        {
            _onClose();
            return;
        }

        callCount++;

        bool open = false;

        // Once the stored close date has passed, the perfect counter and the close date start a
        // new period.
        bool overTime = TimeUtil.IsOver(TimeUtil.Now, Convert.ToDateTime(UserStorage.BankCloseDate));
        if (overTime)
        {
            UserStorage.PerfectNumInTime = 0;
            UserStorage.ResetBankCloseDate();
        }

        if (!UserStorage.BankNoFirst)
        {
            UserStorage.BankNoFirst = true;
            UserStorage.ResetBankCloseDate();
            open = true;
        }
        else if (Constants.PERFECT_COUNT_FOR_REWARD <= UserStorage.PerfectNumInTime)
        {
            open = true;
        }
        else if (OPEN_CALL_COUNT <= callCount)
        {
            open = true;
        }

        if (open)
        {
            callCount = 0;
            GameManager.instance.OpenPopup(PopupType.bank, () => {
                _onClose();
            });
        }
        else
        {
            _onClose();
        }
    }
}
