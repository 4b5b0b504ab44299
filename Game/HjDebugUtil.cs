/*
 * Sends Unity console logging through a global on/off switch and a category bitmask, and can also
 * forward error messages to a server callback. Every Log, LogWarning and LogError overload first
 * drops a message whose category bit is cleared in filterParam. The overloads without a context
 * pass a null context on. Network messages are also filtered by protocol id, and all of this state
 * is static and shared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HjDebugUtil
{

    /// <summary>
    /// Each category is a single distinct bit, so several can be combined with | in filterParam.
    /// </summary>
    public const int FILTER_WWW = 1 << 0;
    public const int FILTER_NETWORK = 1 << 1;
    public const int FILTER_MODULE = 1 << 2;
	public const int FILTER_TEMP = 1 << 3;
    /// <summary>
    /// 用于发送错误日志到服务器的代理
    /// </summary>
    /// <param name="message"></param>
    public delegate void sendToServerFunc(string message);

    public static sendToServerFunc Func = null;

    public static bool EnableSend = false;
    /// <summary>
    /// 过滤协议id
    /// </summary>
    public static List<int> protobufIdFilters = null;

    /// <summary>
    /// Defaults to false, so nothing reaches the console until it is switched on.
    /// </summary>
    public static bool EnableLog = false;

    /// <summary>
    /// int.MaxValue sets every non-sign bit, so by default every category passes. Setting
    /// filterParam = FILTER_WWW (1) hides FILTER_MODULE (4) messages, because 1 &amp; 4 is 0.
    /// </summary>
    public static int filterParam = int.MaxValue;


    public static void Log(object message, int logType = FILTER_MODULE)
    {
        Log(message, null, logType);
    }

    public static void LogNetWork(string protoMsg, int protoId)
    {
        if (!HjDebugUtil.EnableLog || (filterParam & FILTER_NETWORK) <= 0)
        {
            return;
        }

        // A null list turns off id filtering, while an empty list lets no protocol message
        // through.
        if (protobufIdFilters == null)
        {
            Debug.Log(protoMsg);
            return;
        }

        if (protobufIdFilters.IndexOf(protoId) >= 0)
        {
            Debug.Log(protoMsg);
        }
    }

    public static void Log(object message, UnityEngine.Object context, int logType = FILTER_MODULE)
    {
        if ((filterParam & logType) <= 0)
        {
            return;
        }
        if (HjDebugUtil.EnableLog)
        {
            Debug.Log(message, context);
        }
    }

    public static void LogError(object message, int logType = FILTER_MODULE)
    {
        LogError(message, null, logType);
    }

    public static void LogError(object message, UnityEngine.Object context, int logType = FILTER_MODULE)
    {
        if ((filterParam & logType) <= 0)
        {
            return;
        }
        if (HjDebugUtil.EnableLog)
        {
            Debug.LogError(message, context);
        }

        // Errors are forwarded even when console logging is off, but only after they pass the
        // category filter.
        if (EnableSend && Func != null)
        {
            Func(message.ToString());
        }
    }

    public static void LogWarning(object message, int logType = FILTER_MODULE)
    {
        LogWarning(message, null, logType);
    }

    public static void LogWarning(object message, UnityEngine.Object context, int logType = FILTER_MODULE)
    {
        if ((filterParam & logType) <= 0)
        {
            return;
        }
        if (HjDebugUtil.EnableLog)
        {
            Debug.LogWarning(message, context);
        }
    }
}
