/*
 * Forwards messages to Unity's log only in builds defining ENABLE_LOGS.
 */
using System.Diagnostics;
using UnityEngine;

public static class Logger
{
    [Conditional("ENABLE_LOGS")]
    public static void Debug(string logMsg)
    {
        UnityEngine.Debug.Log(logMsg);
    }
}
