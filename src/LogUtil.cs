/*
 * The game's logging front: Log, LogWarning and LogError go to UnityEngine.Debug unless
 * SetLogLevel has raised the level above them. The level names are Unity's LogType names "Log",
 * "Warning" and "Error" (GameConfig.json's LogLevel): "Warning" hides Log, "Error" hides Log and
 * LogWarning. Null, empty or unknown names show everything, which is also the state before any
 * call.
 */
using System;
using UnityEngine;

/// <summary>
/// 日志工具
/// </summary>
public static class LogUtil
{
    private const int LEVEL_LOG = 0;
    private const int LEVEL_WARNING = 1;
    private const int LEVEL_ERROR = 2;

    /// <summary>
    /// 低于这个等级的日志不输出
    /// </summary>
    private static int _logLevel = LEVEL_LOG;

    /// <summary>
    /// 设置日志等级："Log"、"Warning"、"Error"（不区分大小写），其他值全部输出
    /// </summary>
    public static void SetLogLevel(string level)
    {
        var levelName = level == null ? "" : level.Trim();
        if (string.Equals(levelName, "Warning", StringComparison.OrdinalIgnoreCase))
        {
            _logLevel = LEVEL_WARNING;
        }
        else if (string.Equals(levelName, "Error", StringComparison.OrdinalIgnoreCase))
        {
            _logLevel = LEVEL_ERROR;
        }
        else
        {
            _logLevel = LEVEL_LOG;
        }
    }

    public static void Log(object message)
    {
        if (_logLevel > LEVEL_LOG)
        {
            return;
        }

        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        if (_logLevel > LEVEL_WARNING)
        {
            return;
        }

        Debug.LogWarning(message);
    }

    /// <summary>
    /// 错误日志总是输出；context是在编辑器里点击日志时选中的对象
    /// </summary>
    public static void LogError(object message, UnityEngine.Object context = null)
    {
        if (context == null)
        {
            Debug.LogError(message);
        }
        else
        {
            Debug.LogError(message, context);
        }
    }
}
