using System;
using UnityEngine;

/// <summary>
/// The game's logger: hands messages on to Unity's Debug log, each kind only while its flag is on.
/// The flags start on; the remote "Switch" file (CompleteFlow) and test mode (LevelController) set
/// them.
/// </summary>
public static class UniLog
{
    public static bool enableLog = true;
    public static bool enableWarning = true;
    public static bool enableError = true;

    /// <summary>
    /// Reads true only while all three kinds are on; setting it turns all three on or off.
    /// </summary>
    public static bool enableAll
    {
        get { return enableLog && enableWarning && enableError; }
        set
        {
            enableLog = value;
            enableWarning = value;
            enableError = value;
        }
    }

    public static void Log(object message)
    {
        if (enableLog)
        {
            Debug.Log(message);
        }
    }

    public static void LogFormat(string format, params object[] args)
    {
        if (enableLog)
        {
            Debug.Log(string.Format(format, args));
        }
    }

    public static void LogWarning(object message)
    {
        if (enableWarning)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        if (enableWarning)
        {
            Debug.LogWarning(string.Format(format, args));
        }
    }

    public static void LogError(object message)
    {
        if (enableError)
        {
            Debug.LogError(message);
        }
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        if (enableError)
        {
            Debug.LogError(string.Format(format, args));
        }
    }

    /// <summary>
    /// Exceptions count as errors.
    /// </summary>
    public static void LogException(Exception exception)
    {
        if (enableError)
        {
            Debug.LogException(exception);
        }
    }
}
