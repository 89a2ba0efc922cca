/*
 * Passes messages, warnings, errors and exceptions to Unity's Debug logging only in development
 * builds; in release builds each call returns without logging anything.
 */
using UnityEngine;

public static class Console
{
    public static void Log(object message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogError(object message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError(message);
        }
    }

    public static void LogException(System.Exception exception)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogException(exception);
        }
    }
}
