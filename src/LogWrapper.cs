/*
 * Static pass-throughs that send plain and error messages to Unity's Debug log.
 */
using UnityEngine;

public static class LogWrapper
{
    public static void Log(string _message)
    {
        Debug.Log(_message);
    }

    public static void LogError(string _message)
    {
        Debug.LogError(_message);
    }
}
