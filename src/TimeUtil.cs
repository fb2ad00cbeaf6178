/*
 * Time helpers built on whole-second counts: unit constants, Unix timestamps, duration formatting
 * as clock text or localized "ago" strings, and calendar checks against the current time from the
 * NtpDateTime singleton. The formatting methods pick days, hours or minutes through the DT_
 * constants. The calendar checks compare the year and day-of-year of that time.
 */
using System;
using UnityEngine;

public class TimeUtil
{
    public const int DT_MINUTE = 60;
    /// <summary>
    /// An hour is 60 × 60 = 3600 seconds, so DT_DAY is 86400.
    /// </summary>
    public const int DT_HOUR = DT_MINUTE * DT_MINUTE;
    public const int DT_DAY = DT_HOUR * 24;

    private static readonly float HOUR_PER_DAY = 24f;

    private static DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime Now { get { return SingletonMB<NtpDateTime>.instance.Now; } }

    public static string GetTimeZoneOffset()
    {
        // The offset of the synchronized time from UTC is taken in minutes: 540 gives "+09:00" and
        // -330 gives "-05:30". Zero takes the "-" branch and gives "-00:00".
        int min = Convert.ToInt32((Now - DateTime.UtcNow).TotalMinutes);
        string sign = min > 0 ? "+" : "-";
        min = Mathf.Abs(min);
        return string.Format("{0}{1:00}:{2:00}", sign, Mathf.FloorToInt(min / DT_MINUTE), min % DT_MINUTE);
    }

    public static int GetTimeStamp()
    {
        // Convert.ToInt32 rounds to the nearest second and throws OverflowException once the count
        // passes Int32.MaxValue.
        return Convert.ToInt32((DateTime.UtcNow - unixEpoch).TotalSeconds);
    }

    public static DateTime ConvertTimeStampToDateTime(int _timestamp)
    {
        return unixEpoch.AddSeconds(_timestamp);
    }

    /// <summary>
    /// The thresholds are strict, so exactly 86400 falls into the hour branch and shows as 24.
    /// Example: -7000 becomes 7000 with "후", then 7000 / 3600 = 1.94 rounds to 2 hours.
    /// </summary>
    public static string ConvertTimeAgo(int _sec, bool _withSuffix = false)
    {
        int sec = _sec;

        string temporalSuffix = string.Empty;
        if (sec >= 0)
        {
            temporalSuffix = "전";
        }
        else
        {
            sec = -sec;
            temporalSuffix = "후";
        }

        string suffix = string.Empty;
        if (sec > DT_DAY)
        {
            sec = Mathf.RoundToInt((float)sec / DT_DAY);
            suffix = Localization.Get("@UI_0002", true);
        }
        else if (sec > DT_HOUR)
        {
            sec = Mathf.RoundToInt((float)sec / DT_HOUR);
            suffix = Localization.Get("@UI_0003", true);
        }
        else if (sec > DT_MINUTE)
        {
            sec = Mathf.RoundToInt((float)sec / DT_MINUTE);
            suffix = Localization.Get("@UI_0004", true);
        }
        else
        {
            // Under a minute, the raw second count is shown unchanged, for example 45.
            suffix = Localization.Get("@UI_0005", true);
        }

        if (_withSuffix)
            return string.Format("{0}{1}{2}", sec, suffix, temporalSuffix);
        else
            return string.Format("{0}{1}", sec, suffix);
    }

    public static string ConvertTimeDetail(int _sec)
    {
        int sec = _sec;

        string suffix = string.Empty;
        if (sec > DT_DAY)
        {
            // sec / DT_DAY is integer division, so days are truncated before rounding: 200000
            // gives 2.
            suffix = string.Format("{0}{1}", Mathf.RoundToInt(sec / DT_DAY), Localization.Get("@UI_0002", true));
        }
        else
        {
            suffix = ConvertTime(sec);
        }

        // Negative input still goes through ConvertTime, but its result is replaced by "00:00".
        if (sec < 0)
            suffix = "00:00";

        return suffix;
    }

    public static string ConvertTime(float _sec)
    {
        // Hours are not wrapped at 24: 3725.7 gives "01:02:05" and 90000 gives "25:00:00". Under
        // an hour, only minutes and seconds show, so 125 gives "02:05".
        int hour = Mathf.FloorToInt(_sec / DT_MINUTE / DT_MINUTE);
        int minute = Mathf.FloorToInt((_sec / DT_MINUTE) % DT_MINUTE);
        float second = Mathf.Floor(_sec % DT_MINUTE);
        if (hour > 0)
            return string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
        else
            return string.Format("{0:00}:{1:00}", minute, second);
    }

    public static string ConvertTime(int _sec)
    {
        int hour = Mathf.FloorToInt(_sec / DT_MINUTE / DT_MINUTE);
        int minute = Mathf.FloorToInt((_sec / DT_MINUTE) % DT_MINUTE);
        int second = Mathf.FloorToInt(_sec % DT_MINUTE);
        if (hour > 0)
            return string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
        else
            return string.Format("{0:00}:{1:00}", minute, second);
    }

    public static string ConvertTimeToDay(float _sec)
    {
        return GetDays(_sec).ToString();
    }

    public static int GetHours(float _sec)
    {
        // The value is truncated to an int before dividing, so 7199.9 gives 1 hour.
        return (int)_sec / DT_MINUTE / DT_MINUTE;
    }

    public static int GetDays(float _sec)
    {
        // Whole hours are divided by 24 and truncated, so 50 hours gives 2 days.
        return (int)(GetHours(_sec) / HOUR_PER_DAY);
    }

    public static float ConvertDayToSec(int _day)
    {
        return _day * HOUR_PER_DAY * DT_MINUTE * DT_MINUTE;
    }

    /// <summary>
    /// _l10n must hold at least two keys: the first is formatted with {0} hours and {1} minutes,
    /// the second with {0} minutes only. Seconds are dropped.
    /// </summary>
    public static string ConvertTimeHM_L10N(int _sec, string[] _l10n)
    {
        int hour = Mathf.FloorToInt(_sec / DT_MINUTE / DT_MINUTE);
        int minute = Mathf.FloorToInt((_sec / DT_MINUTE) % DT_MINUTE);
        if (hour > 0)
            return string.Format(Localization.Get(_l10n[0], true), hour, minute);
        else
            return string.Format(Localization.Get(_l10n[1], true), minute);
    }

    public static string ConvertLapTime(float _sec)
    {
        // Shows minutes, then seconds with two decimals: 75.456 gives "01:15.46".
        return (Mathf.Floor(_sec / DT_MINUTE).ToString("00") + ":" + (_sec % DT_MINUTE).ToString("00.00"));
    }

    public static bool IsToday(int _year, int _day)
    {
        int currentYear = Now.Year;
        int currentDay = Now.DayOfYear;

        return currentYear == _year && currentDay == _day;
    }

    public static bool IsYesterday(int _year, int _day)
    {
        int currentYear = Now.Year;
        int currentDay = Now.DayOfYear;

        int yesterdayYear = currentYear;
        int yesterdayDay = currentDay - 1;

        if (currentDay == 1) //1월 1일이면.
        {
            yesterdayYear = currentYear - 1;
            // The previous year's last day is day 365, or 366 in a leap year.
            yesterdayDay = new DateTime(yesterdayYear, 12, 31).DayOfYear;
        }

        return _year == yesterdayYear && _day == yesterdayDay;
    }

    public static DateTime GetTomorrowBegin(DateTime _date)
    {
        return GetBeginAfter(_date, 1);
    }

    public static DateTime GetBeginAfter(DateTime _date, int _afterDay)
    {
        DateTime aftertime = _date.AddDays(_afterDay);
        // Returns midnight of the day _afterDay days later; the result's Kind is Unspecified
        // whatever the Kind of _date was.
        return new DateTime(aftertime.Year, aftertime.Month, aftertime.Day, 0, 0, 0);
    }

    public static bool IsOver(DateTime _from, DateTime _to)
    {
        // True when _to is earlier than _from.
        return Diff(_to, _from) < 0;
    }

    public static float Diff(DateTime _a, DateTime _b)
    {
        TimeSpan ts = _a - _b;
        return (float)ts.TotalSeconds;
    }
}
